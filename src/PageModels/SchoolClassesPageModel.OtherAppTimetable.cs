/*
 * Runs the school-classes page: the synchronous commands toggle panels, brushes and the selected
 * period, class or timetable entry, and the async commands send JSON to the class-period,
 * school-class and timetable endpoints under the configured base URL. Each async network command
 * sets IsScreenBusy, builds an anonymous payload from state held on the model (_uid, _schoolId,
 * _newClass, the form selections and times), and sends it with a new HttpClient. On a success
 * status it either fetches the list again or awaits RefereshData, then calls NoGridVisibility. The
 * period commands also rebuild the timetable from the cached TimetableType.json through
 * BuildTimeTable and BindTimetables. A non-success status changes nothing and shows no message,
 * while an exception thrown inside a try block is shown in a MessageBox.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Services;
using SchoolUI.Messaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SchoolUI.PageModels
{
    public partial class SchoolClassesPageModel : ObservableObject
    {
        /// <summary>
        /// Each flag is negated on its own, so the pair keeps whatever relation it had before the
        /// call. The four brushes are then chosen from the new value of IsOneVisible alone.
        /// </summary>
        [RelayCommand]
        public void ToggleBooksVisibility()
        {
            IsOneVisible = !IsOneVisible;
            IsTwoVisible = !IsTwoVisible;

            // When IsOneVisible is true, Acolor is transparent and Bcolor and Tcolorone are dark
            // cyan. Otherwise the colours swap, so the other set is the highlighted one.
            if (IsOneVisible)
            {
                Acolor = Brushes.Transparent;
                Bcolor = Brushes.DarkCyan;
                Tcolorone = Brushes.DarkCyan;
                Tcolortwo = Brushes.White;
            }
            else
            {
                Acolor = Brushes.DarkCyan;
                Bcolor = Brushes.White;
                Tcolorone = Brushes.White;
                Tcolortwo = Brushes.DarkCyan;
            }
        }

        /// <summary>
        /// Opens the form. A null argument gives a blank SchoolClassModel. An argument with Id
        /// above zero gives a copy of the ten listed fields, so edits made in the form do not touch
        /// the list item; any property not listed keeps its default in the copy.
        /// </summary>
        [RelayCommand]
        public void ToggleScheduleFormVisibility(SchoolClassModel schoolClassModel)
        {
            // For an Id of zero or below, NewClass is the very instance passed in, so form edits
            // are written straight to it.
            NewClass = schoolClassModel ?? new SchoolClassModel();
            IsScheduleFormVisible = true;

            // The lifted comparison is false when the argument is null, so a null argument falls
            // to the else branch and all five selections are cleared.
            if (schoolClassModel?.Id > 0)
            {
                NewClass = new SchoolClassModel
                {
                    Id = schoolClassModel.Id,
                    ClassName = schoolClassModel.ClassName,
                    SubjectId = schoolClassModel.SubjectId,
                    TeacherId = schoolClassModel.TeacherId,
                    LevelId = schoolClassModel.LevelId,
                    RoomId = schoolClassModel.RoomId,
                    Section = schoolClassModel.Section,
                    ClassStatus = schoolClassModel.ClassStatus,
                    StreamId = schoolClassModel.StreamId,
                    Capacity = schoolClassModel.Capacity
                };

                // Each selection is found by id in its loaded list, and an id with no match leaves
                // that selection null. The values go into the backing fields rather than through
                // the properties.
                _addSubject = Subjects.FirstOrDefault(s => s.Id == schoolClassModel.SubjectId);
                _selectedTeacher = Employees.FirstOrDefault(t => t.Id == schoolClassModel.TeacherId);
                _selectedYearLevel = YearLevels.FirstOrDefault(y => y.Id == schoolClassModel.LevelId);
                _selectedClassroom = Classrooms.FirstOrDefault(r => r.Id == schoolClassModel.RoomId);
                _selectedStream = Streams.FirstOrDefault(s => s.Id == schoolClassModel.StreamId);
            }
            else
            {
                _addSubject = null;
                _selectedTeacher = null;
                _selectedYearLevel = null;
                _selectedClassroom = null;
                _selectedStream = null;
            }

            // The backing-field writes above raise no notification. Without these five calls,
            // bound controls would keep showing the previous selections.
            OnPropertyChanged(nameof(AddSubject));
            OnPropertyChanged(nameof(SelectedTeacher));
            OnPropertyChanged(nameof(SelectedYearLevel));
            OnPropertyChanged(nameof(SelectedClassroom));
            OnPropertyChanged(nameof(SelectedStream));
        }

        /// <summary>
        /// Resets NewClass and only the subject selection. The teacher, level, classroom and stream
        /// fields keep their values until ToggleScheduleFormVisibility overwrites them on the next
        /// open.
        /// </summary>
        [RelayCommand]
        public void CloseScheduleForm()
        {
            IsScheduleFormVisible = false;
            NewClass = new SchoolClassModel();
            _addSubject = null;
            OnPropertyChanged(nameof(AddSubject));
        }

        [ObservableProperty]
        private PeriodModel? selectedPeriod;

        [ObservableProperty]
        private Brush? selectedPeriodColor;

        [ObservableProperty]
        private bool isPeriodDetailsVisible;

        /// <summary>
        /// Choosing the selected period again deselects it. For example, clicking A gives
        /// SelectedPeriod A and visible details, and clicking A again gives null and hidden
        /// details. The colour is still taken from period.Name when deselecting, so period must not
        /// be null.
        /// </summary>
        [RelayCommand]
        public void TogglePeriodDetails(PeriodModel period)
        {
            SelectedPeriod = period == SelectedPeriod ? null : period;
            SelectedPeriodColor = GetSubjectColor(period.Name);

            IsPeriodDetailsVisible = SelectedPeriod != null;
        }

        /// <summary>
        /// Only hides the panel and leaves SelectedPeriod as it is. The period archive, unarchive
        /// and delete commands read SelectedPeriod?.Name after their request and only call this
        /// afterward.
        /// </summary>
        [RelayCommand]
        public void ClosePeriodDetails()
        {
            IsPeriodDetailsVisible = false;
        }

        /// <summary>
        /// Posts a new period built from the form state. IsScreenBusy is set before the try and
        /// cleared in finally, so a time that fails to parse also clears the busy flag.
        /// </summary>
        [RelayCommand]
        public async Task AddPeriodData()
        {
            IsScreenBusy = true;

            try
            {
                // Both time strings must parse as TimeSpan text, e.g. "08:30" gives 8 h 30 min. They
                // are parsed inside the try block, so a FormatException is reported by the
                // message box below.
                var period = new
                {
                    uid = _uid,
                    name = _selectedPeriodTypeAdd,
                    period_start = TimeSpan.Parse(_periodTimeIn),
                    period_exit = TimeSpan.Parse(_periodTimeOut),
                    class_teacher = _selectedTeacher?.Id,
                    class_room = _selectedClassroom?.Id,
                    subject = _selectedPeriodSubject?.Id,
                    period_order = _periodOrder
                };

                // A new client is created for each call and disposed when the method ends, through
                // the using declaration.
                using var httpClient = new HttpClient();
                string baseUrl = Properties.Settings.Default._baseUrl;
                string apiUrl = $"{baseUrl}/schoolapp/api/classperiods";

                // With default options the JSON names are the anonymous property names as written,
                // such as period_start and class_teacher. A selection that is null sends its id as
                // JSON null.
                var json = JsonSerializer.Serialize(period);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseJson = await response.Content.ReadAsStringAsync();
                    // The class list for this uid, which holds each class's periods, is fetched
                    // again rather than merging the POST response into the current one.
                    var refreshUrl = $"{baseUrl}/schoolapp/api/schoolclasses?uid={_uid}";
                    var refreshed = await httpClient.GetStringAsync(refreshUrl);
                    // Case-insensitive matching lets JSON names that differ from the model's
                    // property names only in letter case still bind.
                    var schoolclasses = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<SchoolClassModel>>(refreshed,
                        new System.Text.Json.JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });
                    // A body of JSON null leaves SchoolClasses unchanged. Otherwise a new list
                    // object built from the result is assigned.
                    if (schoolclasses != null)
                        SchoolClasses = new System.Collections.Generic.List<SchoolClassModel>(schoolclasses);

                    // Reached only after the POST succeeded and the class list was fetched again.
                    NoGridVisibility();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error adding period: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// Sends a PUT with the form values, without uid in the body. It then rebuilds the
        /// timetable from the cached TimetableType.json rather than from a fresh server list: it
        /// regroups each cached class's periods by day, writes the cache back, and builds the
        /// timetable for the class whose ClassName equals the Name in the PUT response.
        /// </summary>
        [RelayCommand]
        public async Task UpdatePeriodData(PeriodModel period)
        {
            IsScreenBusy = true;
            try
            {
                // Same time parsing as in AddPeriodData, also inside the try block. The period id
                // goes in the query string, not the body.
                var add = new
                {
                    name = _selectedPeriodTypeAdd,
                    period_start = TimeSpan.Parse(_periodTimeIn),
                    period_exit = TimeSpan.Parse(_periodTimeOut),
                    class_teacher = _selectedTeacher?.Id,
                    class_room = _selectedClassroom?.Id,
                    subject = _selectedPeriodSubject?.Id,
                    period_order = _periodOrder
                };

                string apiUrl = $"{Properties.Settings.Default._baseUrl}/schoolapp/api/classperiods?uid={_uid}&id={period.Id}";
                var json = JsonSerializer.Serialize(add);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                using var httpClient = new HttpClient();
                var response = await httpClient.PutAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseData = await response.Content.ReadAsStringAsync();
                    // Only the Name of this object is used below, to choose which class to build.
                    // A body that is not valid JSON throws a JsonException, which the message box
                    // reports.
                    var movie = System.Text.Json.JsonSerializer.Deserialize<SchoolClassModel>(responseData, new System.Text.Json.JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });

                    NoGridVisibility();
                    ClosePeriodDetails();
                    // A null TimetableType gives "[]", and a cached value of JSON null also
                    // becomes an empty list, so classes is never null here.
                    var classes = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<SchoolClassModel>>(TimetableType?.json ?? "[]", new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new System.Collections.Generic.List<SchoolClassModel>();

                    // Each day's Periods is replaced with the class's periods whose Day equals its
                    // DayName exactly. A period with Day "Monday" goes only to the day named
                    // "Monday", and a period whose Day matches no DayName is in no day. A null
                    // Days or Periods list throws, which the catch reports.
                    foreach (var cls in classes)
                    {
                        foreach (var day in cls.Days)
                        {
                            day.Periods = cls.Periods.Where(p => p.Day == day.DayName).ToList();
                        }
                    }

                    // current is null when the response is null or no cached class has that name,
                    // and BuildTimeTable receives that null as it is.
                    var current = classes.FirstOrDefault(c => c.ClassName == movie?.Name);
                    // Writing the regrouped list back keeps later reads of TimetableType.json in
                    // the per-day shape.
                    if (TimetableType != null)
                        TimetableType.json = JsonSerializer.Serialize(classes);
                    BuildTimeTable(current);

                    await BindTimetables();
                    ClosePeriodDetails();
                    NoGridVisibility();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error updating period: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// Sends a PATCH that sets active_status to "Archived", with uid and id in the query. The
        /// payload and URL are built before the try, so the catch covers only the request and the
        /// steps that follow it.
        /// </summary>
        [RelayCommand]
        public async Task ArchivePeriodData(PeriodModel period)
        {
            IsScreenBusy = true;

            var status =
            new
            {
                active_status = "Archived"
            };

            var json = JsonSerializer.Serialize(status);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            string apiUrl = $"{Properties.Settings.Default._baseUrl}/schoolapp/api/classperiods?uid={_uid}&id={period.Id}";

            try
            {
                using var httpClient = new HttpClient();
                var response = await httpClient.PatchAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseData = await response.Content.ReadAsStringAsync();
                    // RefereshData is awaited before the cached TimetableType.json is read below.
                    await RefereshData();

                    var classes = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<SchoolClassModel>>(TimetableType?.json ?? "[]", new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new System.Collections.Generic.List<SchoolClassModel>();
                    // The class is matched on the selected period's Name. With no period selected,
                    // the comparison is against null.
                    var current = classes.FirstOrDefault(c =>
    c.ClassName == SelectedPeriod?.Name);
                    BuildTimeTable(current);

                    await BindTimetables();
                    ClosePeriodDetails();
                    NoGridVisibility();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error archiving period: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// Same as ArchivePeriodData, except that active_status is set to "Active".
        /// </summary>
        [RelayCommand]
        public async Task UnarchivePeriodData(PeriodModel period)
        {
            IsScreenBusy = true;
            var status =
            new
            {
                active_status = "Active"
            };

            var json = JsonSerializer.Serialize(status);
            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            string apiUrl = $"{Properties.Settings.Default._baseUrl}/schoolapp/api/classperiods?uid={_uid}&id={period.Id}";

            try
            {
                using var httpClient = new HttpClient();
                var response = await httpClient.PatchAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseData = await response.Content.ReadAsStringAsync();
                    // RefereshData is awaited before the cache is read, as in ArchivePeriodData.
                    await RefereshData();

                    var classes = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<SchoolClassModel>>(TimetableType?.json ?? "[]", new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new System.Collections.Generic.List<SchoolClassModel>();
                    var current = classes.FirstOrDefault(c =>
    c.ClassName == SelectedPeriod?.Name);
                    BuildTimeTable(current);

                    await BindTimetables();
                    ClosePeriodDetails();
                    NoGridVisibility();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error unarchiving period: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// Sends a DELETE with no body, with uid and id in the query. After RefereshData, the
        /// matched class's periods are cleared in the deserialized copy before the build. Unlike
        /// UpdatePeriodData, that copy is not written back to TimetableType.json.
        /// </summary>
        [RelayCommand]
        public async Task DeletePeriodData(PeriodModel period)
        {
            IsScreenBusy = true;

            string apiUrl = $"{Properties.Settings.Default._baseUrl}/schoolapp/api/classperiods?uid={_uid}&id={period.Id}";

            try
            {
                using var httpClient = new HttpClient();
                var response = await httpClient.DeleteAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    await RefereshData();

                    var classes = System.Text.Json.JsonSerializer.Deserialize<System.Collections.Generic.List<SchoolClassModel>>(TimetableType?.json ?? "[]", new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new System.Collections.Generic.List<SchoolClassModel>();
                    var current = classes.FirstOrDefault(c =>
    c.ClassName == SelectedPeriod?.Name);
                    // With no matching class, current stays null and is passed to BuildTimeTable
                    // unchanged.
                    if (current != null)
                        current.Periods.Clear();
                    BuildTimeTable(current);

                    await BindTimetables();
                    ClosePeriodDetails();
                    NoGridVisibility();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error deleting period: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        [ObservableProperty]
        private SchoolClassModel? selectedClass;

        [ObservableProperty]
        private Brush? selectedClassColor;

        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// Picking the shown class again deselects it. The backing fields are written directly and
        /// each change is announced by hand. The colour is taken from sclass.ClassName even when
        /// deselecting, so sclass must not be null. Visibility is computed from SelectedClass after
        /// the assignment.
        /// </summary>
        [RelayCommand]
        public async Task ToggleDetails(SchoolClassModel sclass)
        {
            selectedClass = sclass == selectedClass ? null : sclass;
            selectedClassColor = GetSubjectColor(sclass.ClassName);

            OnPropertyChanged(nameof(SelectedClass));
            OnPropertyChanged(nameof(SelectedClassColor));

            isDetailsVisible = SelectedClass != null;
            OnPropertyChanged(nameof(IsDetailsVisible));
        }

        /// <summary>
        /// Matches the subject name exactly and with case, and returns the brush stored in the
        /// application resources under the paired key. For example, "Mathematics" gives
        /// MathSubjectColor, while "mathematics" or a null name gives DefaultSubjectColor.
        /// FindResource throws when a key is absent from the resources.
        /// </summary>
        private static Brush GetSubjectColor(string subjectName)
        {
            return subjectName switch
            {
                "English" => (Brush)Application.Current.FindResource("EnglishSubjectColor"),
                "Kiswahili" => (Brush)Application.Current.FindResource("KiswahiliSubjectColor"),
                "Mathematics" => (Brush)Application.Current.FindResource("MathSubjectColor"),
                "Science" => (Brush)Application.Current.FindResource("ScienceSubjectColor"),
                "Health" => (Brush)Application.Current.FindResource("HealthSubjectColor"),
                "Agriculture" => (Brush)Application.Current.FindResource("AgricultureSubjectColor"),
                "Social Studies" => (Brush)Application.Current.FindResource("SocialSubjectColor"),
                "Creative Arts" => (Brush)Application.Current.FindResource("CreativeArtsSubjectColor"),
                "History" => (Brush)Application.Current.FindResource("HistorySubjectColor"),
                "Geography" => (Brush)Application.Current.FindResource("GeographySubjectColor"),
                "Religious Studies" => (Brush)Application.Current.FindResource("ReligiousSubjectColor"),
                "ICT" => (Brush)Application.Current.FindResource("ICTSubjectColor"),
                "Business Studies" => (Brush)Application.Current.FindResource("BusinessSubjectColor"),
                "Physics" => (Brush)Application.Current.FindResource("PhysicsSubjectColor"),
                "Chemistry" => (Brush)Application.Current.FindResource("ChemistrySubjectColor"),
                "Biology" => (Brush)Application.Current.FindResource("BiologySubjectColor"),
                "Art & Design" => (Brush)Application.Current.FindResource("ArtSubjectColor"),
                "Computer Science" => (Brush)Application.Current.FindResource("ComputerSubjectColor"),
                "Entrepreneurship" => (Brush)Application.Current.FindResource("EntrepreneurshipSubjectColor"),
                _ => (Brush)Application.Current.FindResource("DefaultSubjectColor")
            };
        }

        /// <summary>
        /// Clears the selected class and its colour through their backing fields. Only
        /// IsDetailsVisible is announced.
        /// </summary>
        [RelayCommand]
        public void CloseDetails()
        {
            selectedClass = null;
            selectedClassColor = null;

            // selectedClass was just set to null, so this always evaluates to false.
            isDetailsVisible = SelectedClass != null;
            OnPropertyChanged(nameof(IsDetailsVisible));
        }

        /// <summary>
        /// Posts a new class built from _newClass and _schoolId, with active_status always
        /// "Active". On success the whole class list for this uid is fetched again and replaces
        /// SchoolClasses.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            IsScreenBusy = true;

            var payload = new
            {
                name = _newClass.ClassName,
                subject = _newClass.SubjectId,
                class_teacher = _newClass.TeacherId,
                year_level = _newClass.LevelId,
                school = _schoolId,
                classroom = _newClass.RoomId,
                section = _newClass.Section,
                stream = _newClass.StreamId,
                capacity = _newClass.Capacity,
                active_status = "Active",
                uid = _uid
            };

            try
            {
                using var httpClient = new HttpClient();
                string baseUrl = Properties.Settings.Default._baseUrl;
                string apiUrl = $"{baseUrl}/schoolapp/api/schoolclasses";

                var json = JsonSerializer.Serialize(payload);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseData = await response.Content.ReadAsStringAsync();

                    var newClass = System.Text.Json.JsonSerializer.Deserialize<SchoolClassModel>(responseData,
                        new System.Text.Json.JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                    // The list comes from this GET, not from the POST response above.
                    var classresp = await httpClient.GetStringAsync($"{Properties.Settings.Default._baseUrl}/schoolapp/api/schoolclasses?uid={_uid}");

                    var schoolClasses = System.Text.Json.JsonSerializer.Deserialize<List<SchoolClassModel>>(classresp, new System.Text.Json.JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });
                    // A null result, from a body of JSON null, leaves SchoolClasses unchanged.
                    if (schoolClasses != null)
                        SchoolClasses = new System.Collections.Generic.List<SchoolClassModel>(schoolClasses);

                    NoGridVisibility();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error adding class: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// The argument supplies only the id in the query, while every field value comes from
        /// _newClass. Unlike AddData, no school is sent. On success NoGridVisibility runs before
        /// RefereshData is awaited.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(SchoolClassModel schoolClassModel)
        {
            IsScreenBusy = true;

            var payload = new
            {
                name = _newClass.ClassName,
                subject = _newClass.SubjectId,
                class_teacher = _newClass.TeacherId,
                year_level = _newClass.LevelId,
                classroom = _newClass.RoomId,
                section = _newClass.Section,
                stream = _newClass.StreamId,
                active_status = "Active",
                capacity = _newClass.Capacity,
                uid = _uid
            };

            try
            {
                using var httpClient = new HttpClient();
                string baseUrl = Properties.Settings.Default._baseUrl;
                string apiUrl = $"{baseUrl}/schoolapp/api/schoolclasses?uid={_uid}&id={schoolClassModel.Id}";

                var json = JsonSerializer.Serialize(payload);

                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var response = await httpClient.PutAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    NoGridVisibility();
                    await RefereshData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error updating class: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// Sends a PATCH to the schoolclasses endpoint with active_status "Archived", with uid in
        /// both the body and the query. On success the page is reloaded through RefereshData.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(SchoolClassModel schoolClassModel)
        {
            IsScreenBusy = true;

            var status =
            new
            {
                active_status = "Archived",
                uid = _uid
            };

            var json = JsonSerializer.Serialize(status);

            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            string baseUrl = Properties.Settings.Default._baseUrl;
            string apiUrl = $"{baseUrl}/schoolapp/api/schoolclasses?uid={_uid}&id={schoolClassModel.Id}";

            using var httpClient = new HttpClient();
            var response = await httpClient.PatchAsync(apiUrl, content);

            if (response.IsSuccessStatusCode)
            {
                var responseData = await response.Content.ReadAsStringAsync();
                NoGridVisibility();
                await RefereshData();
            }
            IsScreenBusy = false;
        }

        /// <summary>
        /// Same request as ArchiveData, except that active_status is set to "Active".
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(SchoolClassModel schoolClassModel)
        {
            IsScreenBusy = true;

            var status =
            new
            {
                active_status = "Active",
                uid = _uid
            };

            var json = JsonSerializer.Serialize(status);

            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            string baseUrl = Properties.Settings.Default._baseUrl;
            string apiUrl = $"{baseUrl}/schoolapp/api/schoolclasses?uid={_uid}&id={schoolClassModel.Id}";

            using var httpClient = new HttpClient();

            var response = await httpClient.PatchAsync(apiUrl, content);

            if (response.IsSuccessStatusCode)
            {
                var responseData = await response.Content.ReadAsStringAsync();
                NoGridVisibility();
                await RefereshData();
            }
            IsScreenBusy = false;
        }

        /// <summary>
        /// Sends a DELETE for the class id with no body, and reloads through RefereshData on
        /// success.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(SchoolClassModel schoolClassModel)
        {
            IsScreenBusy = true;

            string baseUrl = Properties.Settings.Default._baseUrl;
            string apiUrl = $"{baseUrl}/schoolapp/api/schoolclasses?uid={_uid}&id={schoolClassModel.Id}";

            try
            {
                using var httpClient = new HttpClient();

                var response = await httpClient.DeleteAsync(apiUrl);

                if (response.IsSuccessStatusCode)
                {
                    NoGridVisibility();
                    await RefereshData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error deleting class: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        [ObservableProperty]
        private TimeTableModel? selectedTime;

        /// <summary>
        /// Picking the shown entry again deselects it. The selection and the visibility flag are
        /// written through their backing fields and announced by hand, and visibility follows
        /// whether an entry is now selected.
        /// </summary>
        [RelayCommand]
        public void ToggleTimeDetails(TimeTableModel time)
        {
            selectedTime = time == selectedTime ? null : time;

            OnPropertyChanged(nameof(SelectedTime));

            isTimeDetailsVisible = SelectedTime != null;
            OnPropertyChanged(nameof(IsTimeDetailsVisible));
        }

        /// <summary>
        /// Clears the selection without announcing SelectedTime. Only the hidden details flag is
        /// announced.
        /// </summary>
        [RelayCommand]
        public void CloseTimeDetails()
        {
            selectedTime = null;

            isTimeDetailsVisible = false;
            OnPropertyChanged(nameof(IsTimeDetailsVisible));
        }

        /// <summary>
        /// The name comes from _newStream when it is non-null, and otherwise from _newTime. For
        /// example, a non-null _newStream named X sends X whatever _newTime holds. The start and
        /// end times are sent as stored.
        /// </summary>
        [RelayCommand]
        public async Task AddTimeData()
        {
            IsScreenBusy = true;

            var payload = new
            {
                name = _newStream != null ? _newStream.Name : _newTime.Name,
                start_time = _startTime,
                end_time = _endTime,
                school = _schoolId,
                uid = _uid
            };

            try
            {
                using var httpClient = new HttpClient();
                string baseUrl = Properties.Settings.Default._baseUrl;
                string apiUrl = $"{baseUrl}/schoolapp/api/timetables";

                var json = JsonSerializer.Serialize(payload);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var response = await httpClient.PostAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    var responseData = await response.Content.ReadAsStringAsync();

                    var newClass = System.Text.Json.JsonSerializer.Deserialize<TimeTableModel>(responseData,
                        new System.Text.Json.JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        });

                    // The new entry is appended only when both it and TimeTables are non-null. The
                    // list is then replaced anyway whenever the GET below yields a non-null list.
                    if (newClass != null && TimeTables != null)
                    {
                        TimeTables.Add(newClass);
                    }

                    // Fetches every timetable for this uid again, and a non-null result replaces
                    // TimeTables with a new list.
                    var timeresp = await httpClient.GetStringAsync($"{Properties.Settings.Default._baseUrl}/schoolapp/api/timetables?uid={_uid}");

                    var timeTables = System.Text.Json.JsonSerializer.Deserialize<List<TimeTableModel>>(timeresp, new System.Text.Json.JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    });
                    if (timeTables != null)
                        TimeTables = new System.Collections.Generic.List<TimeTableModel>(timeTables);

                    NoGridVisibility();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error adding time: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// Sends a PUT with the same payload shape as AddTimeData, school included. The record is
        /// picked by the argument's Id in the query, and the values come from the form fields.
        /// </summary>
        [RelayCommand]
        public async Task UpdateTimeData(TimeTableModel schoolClassModel)
        {
            IsScreenBusy = true;

            var updateTime = new
            {
                name = _newStream != null ? _newStream.Name : _newTime.Name,
                start_time = _startTime,
                end_time = _endTime,
                school = _schoolId,
                uid = _uid
            };

            try
            {
                using var httpClient = new HttpClient();
                string baseUrl = Properties.Settings.Default._baseUrl;
                string apiUrl = $"{baseUrl}/schoolapp/api/timetables?uid={_uid}&id={schoolClassModel.Id}";

                var json = JsonSerializer.Serialize(updateTime);

                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                var response = await httpClient.PutAsync(apiUrl, content);

                if (response.IsSuccessStatusCode)
                {
                    NoGridVisibility();
                    await RefereshData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Network error updating time: {ex.Message}");
            }
            finally
            {
                IsScreenBusy = false;
            }
        }

        /// <summary>
        /// Sends a PATCH to the timetables endpoint with active_status "Archived", with uid in both
        /// the body and the query. On success the page is reloaded through RefereshData.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveTimeData(TimeTableModel schoolClassModel)
        {
            IsScreenBusy = true;

            var status =
            new
            {
                active_status = "Archived",
                uid = _uid
            };

            var json = JsonSerializer.Serialize(status);

            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            string baseUrl = Properties.Settings.Default._baseUrl;
            string apiUrl = $"{baseUrl}/schoolapp/api/timetables?uid={_uid}&id={schoolClassModel.Id}";

            using var httpClient = new HttpClient();
            var response = await httpClient.PatchAsync(apiUrl, content);

            if (response.IsSuccessStatusCode)
            {
                var responseData = await response.Content.ReadAsStringAsync();
                NoGridVisibility();
                await RefereshData();
            }
            IsScreenBusy = false;
        }

        /// <summary>
        /// Same request as ArchiveTimeData, except that active_status is set to "Active".
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveTimeData(TimeTableModel schoolClassModel)
        {
            IsScreenBusy = true;

            var status =
            new
            {
                active_status = "Active",
                uid = _uid
            };

            var json = JsonSerializer.Serialize(status);

            var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

            string baseUrl = Properties.Settings.Default._baseUrl;
            string apiUrl = $"{baseUrl}/schoolapp/api/timetables?uid={_uid}&id={schoolClassModel.Id}";

            using var httpClient = new HttpClient();

            var response = await httpClient.PatchAsync(apiUrl, content);

            if (response.IsSuccessStatusCode)
            {
                var responseData = await response.Content.ReadAsStringAsync();
                NoGridVisibility();
                await RefereshData();
            }
            IsScreenBusy = false;
        }

        /// <summary>
        /// Sends a DELETE for the timetable id with no body, and on success calls NoGridVisibility
        /// and then awaits RefereshData.
        /// </summary>
        [RelayCommand]
        public async Task DeleteTimeData(TimeTableModel schoolClassModel)
        {
            IsScreenBusy = true;

            string baseUrl = Properties.Settings.Default._baseUrl;
            string apiUrl = $"{baseUrl}/schoolapp/api/timetables?uid={_uid}&id={schoolClassModel.Id}";

            using var httpClient = new HttpClient();

            var response = await httpClient.DeleteAsync(apiUrl);

            if (response.IsSuccessStatusCode)
            {
                NoGridVisibility();
                await RefereshData();
            }
            IsScreenBusy = false;
        }
    }
}
