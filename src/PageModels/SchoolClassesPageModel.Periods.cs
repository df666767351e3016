/*
 * Serves the school-classes page: it filters cached classes and attaches their timetables, opens
 * and closes the class, period and schedule panels, and adds, archives, restores or deletes
 * records through the API helpers. Every write command follows the same order: validate input,
 * read the API key and school id, call a helper, mirror the returned JSON into the local database,
 * then rerun InitializeAsync. Page-level flags (IsBusy, IsVisible, _isInitialized) or per-row
 * flags on a PeriodModel are set at the start of a command and reset in its finally block. Each
 * early return still passes through that finally block.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class SchoolClassesPageModel : ObservableObject
    {
        /// <summary>
        /// Debounced filter over AppCache.Classes. Each call cancels the previous call's token, so
        /// only the last call made within 300 ms gets past the delay. Earlier calls end in the
        /// swallowed OperationCanceledException.
        /// </summary>
        private async Task LoadClassesAsync()
        {
            // Cancelling the old source makes a pending Task.Delay or ThrowIfCancellationRequested
            // in the older call throw. That call then exits without touching SchoolClasses.
            _clsFilterCts?.Cancel();
            _clsFilterCts = new CancellationTokenSource();
            var token = _clsFilterCts.Token;
            try
            {
                // The 300 ms wait lets quick successive filter changes collapse into one pass.
                // IsFilterBusy and IsScreenBusy are flipped only after the wait, and they are
                // restored below only when the pass completes.
                await Task.Delay(300, token);
                IsFilterBusy = true;
                IsScreenBusy = false;

                // The selected ids are captured once so the lambda below sees a single consistent
                // set. A null selection or an id of -1 both mean "no filter" for that field.
                int? selectedEmployeeId = SelectedEmployee?.Id;
                int? selectedSubjectId = SelectedSubject?.Id;
                int? selectedRoomId = SelectedClassroom?.Id;
                int? selectedYearLevelId = SelectedYearLevel?.Id;
                int? selectedStreamId = SelectedStream?.Id;

                var entities = AppCache.Classes;
                token.ThrowIfCancellationRequested();

                var classList = entities
                    .Where(b =>
                    {
                        // A class is hidden as archived only when IsArchived equals "yes" in any
                        // letter case. A null IsArchived gives null != "yes", which is true, so
                        // such a class counts as active.
                        bool statusMatch = IncludeArchived || (b.IsArchived?.ToLower() != "yes");
                        bool gradeMatch = true;
                        // Example: with the year level at -1, gradeMatch stays true and every
                        // grade passes. With it at 4, only classes whose GradeId is 4 pass.
                        if (selectedYearLevelId.HasValue && selectedYearLevelId.Value != -1)
                            gradeMatch = b.GradeId == selectedYearLevelId.Value;

                        bool teacherMatch = true;
                        if (selectedEmployeeId.HasValue && selectedEmployeeId.Value != -1)
                            teacherMatch = b.ClassTeacherId == selectedEmployeeId.Value;

                        bool subjectMatch = true;
                        if (selectedSubjectId.HasValue && selectedSubjectId.Value != -1)
                            subjectMatch = b.SubjectId == selectedSubjectId.Value;

                        bool classroomMatch = true;
                        if (selectedRoomId.HasValue && selectedRoomId.Value != -1)
                            classroomMatch = b.ClassroomId == selectedRoomId.Value;

                        bool streamMatch = true;
                        if (selectedStreamId.HasValue && selectedStreamId.Value != -1)
                            streamMatch = b.StreamId == selectedStreamId.Value;

                        // All six conditions must hold, so each active filter narrows the result
                        // further.
                        return statusMatch && gradeMatch && teacherMatch && subjectMatch && classroomMatch && streamMatch;
                    })
                    .Select(a => new SchoolClassModel(a))
                    .ToList();

                // Checked again after the filtering pass so a superseded call stops before the
                // timetable work.
                token.ThrowIfCancellationRequested();

                // Populate Schedule
                var allSchedules = AppCache.TimeTables
                    .Where(t =>
                    {
                        // Timetables are always limited to non-archived rows, regardless of
                        // IncludeArchived.
                        return t.IsArchived?.ToLower() != "yes";
                    })
                    .Select(x => new TimeTableModel(x))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // Rows with no ClassId are dropped before grouping. This keeps null keys out of
                // the dictionary, and each key then maps to all timetable rows for that class.
                var tableGrouped = allSchedules
                .Where(t => t.ClassId.HasValue)
                .GroupBy(t => t.ClassId)
                .ToDictionary(g => g.Key, g => g.ToList());

                foreach (var b in classList)
                {
                    // The lookup uses SchoolClassModel.ClassId. A class with no matching rows gets
                    // an empty collection rather than null, so bindings to TimeTables always have
                    // a collection.
                    if (tableGrouped.TryGetValue(b.ClassId, out var schedules))
                    {
                        b.TimeTables = new ObservableCollection<TimeTableModel>(schedules);
                    }
                    else
                    {
                        b.TimeTables = new ObservableCollection<TimeTableModel>();
                    }
                }

                // A new collection replaces the old one instead of being edited in place, so the
                // view rebinds to the filtered list in one step.
                SchoolClasses = new ObservableCollection<SchoolClassModel>(classList);
                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Expected
            }
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        [RelayCommand]
        private void TogglePeriodFormVisibility()
        {
            IsTimeFormVisible = !IsTimeFormVisible;
        }

        [RelayCommand]
        private void ToggleScheduleFormVisibility(SchoolClassModel cls)
        {
            // ChoiceClassId is set before the form is shown, so the schedule form opens for the
            // class that was clicked.
            ChoiceClassId = cls.Id;
            IsScheduleFormVisible = !IsScheduleFormVisible;
            // Defaults the period picker to the first period, or to null when Periods is null or
            // empty.
            ChoiceTimePeriod = Periods?.FirstOrDefault();
        }

        [RelayCommand]
        private void CloseScheduleForm()
        {
            IsScheduleFormVisible = false;
        }

        [RelayCommand]
        private void TogglePeriodDetails(PeriodModel cls)
        {
            // Without a loaded period list there is nothing to show details for, so the panel
            // stays closed.
            if (Periods == null)
                return;

            SelectedPeriodDetail = cls;
            // The Edit fields are seeded from the period's current values so the details form
            // opens showing what is stored.
            cls.EditName = cls.Name;
            cls.EditStart = cls.Start;
            cls.EditEnd = cls.End;
            IsPeriodDetailsVisible = true;
        }

        [RelayCommand]
        private void ClosePeriodDetails()
        {
            IsPeriodDetailsVisible = false;
            // Clearing SelectedPeriodDetail drops the reference to the period that was shown.
            SelectedPeriodDetail = null;
        }

        /// <summary>
        /// Returns null both when Periods is null and when no period has that id.
        /// </summary>
        private PeriodModel? GetPeriodClsById(int clsId)
            => Periods?.FirstOrDefault(b => b.Id == clsId);

        [RelayCommand]
        public async Task AddPeriodData()
        {
            try
            {
                // _isInitialized is cleared for the whole command and set back to true in finally,
                // on every exit path including the validation returns.
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                // The start and end values are only checked for being non-blank. They are sent to
                // the API as the text entered.
                if (string.IsNullOrWhiteSpace(AddPeriodName) ||
                    string.IsNullOrWhiteSpace(AddPeriodStart) ||
                    string.IsNullOrWhiteSpace(AddPeriodEnd))
                {
                    MessageBox.Show("All fields are required and must be valid.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schId = await UserDataHelper.GetSchoolIdAsync();

                // schId is an int?, so the null check comes first. After it, schId <= 0 rejects
                // zero and negative ids.
                if (string.IsNullOrWhiteSpace(apiKey) || schId == null || schId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Save to API and get result
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
                    {
                        sch_id = schId.Value,
                        name = AddPeriodName,
                        start = AddPeriodStart,
                        end = AddPeriodEnd,
                    },
                    "periods",
                    apiKey: apiKey,
                    schId.Value,
                    _module
                );

                // Success alone is not enough. Without DataJson there is nothing to sync, so that
                // case takes the error branch and shows result.Message.
                if (result.Success && result.DataJson != null)
                {
                    // The returned record is written to the local database before InitializeAsync
                    // runs, so the reload comes after the local copy is updated.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Period>(result.DataJson);

                    IsTimeFormVisible = false;
                    await InitializeAsync();

                    // The inputs are cleared only on success. After a failure the user's entries
                    // stay in the form.
                    AddPeriodName = string.Empty;
                    AddPeriodStart = string.Empty;
                    AddPeriodEnd = string.Empty;

                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                // The period form is closed in finally, so it also closes after a validation or
                // credential failure.
                IsTimeFormVisible = false;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task ArchivePeriodData(PeriodModel period)
        {
            try
            {
                // Only this row shows as busy, through the period's own IsVisible and IsBusy,
                // instead of the whole page.
                period.IsVisible = false;
                period.IsBusy = true;
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                int id = period.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schId == null || schId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The archive helper receives the row id separately. The anonymous object only
                // carries the label "Period", and the two strings name the route and the table.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { name = "Period" },
                    "archive-data",
                    "periods",
                    apiKey: apiKey,
                    schId.Value,
                    id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    // The archived record is written to the local database before InitializeAsync
                    // reloads the page.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Period>(result.DataJson);
                    await InitializeAsync();
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The row's flags are restored whether the archive succeeded, failed or threw.
                period.IsBusy = false;
                period.IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task UnarchivePeriodData(PeriodModel period)
        {
            try
            {
                // Mirrors ArchivePeriodData but calls the recovery helper with the "recover-data"
                // route.
                period.IsVisible = false;
                period.IsBusy = true;
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                int id = period.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schId == null || schId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { name = "Period" },
                    "recover-data",
                    "periods",
                    apiKey: apiKey,
                    schId.Value,
                    id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    // The restored record is synced locally before InitializeAsync reloads the
                    // page.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Period>(result.DataJson);
                    await InitializeAsync();
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                period.IsBusy = false;
                period.IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task DeletePeriodData(PeriodModel period)
        {
            try
            {
                period.IsVisible = false;
                period.IsBusy = true;
                _isInitialized = false;

                // Confirmation comes after the row is marked busy. Answering No returns, and
                // finally puts the row back.
                var confirmation = MessageBox.Show("This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
                    "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
                    "Are you sure you want to permanently delete this record?",
                    "Warning!", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (confirmation != MessageBoxResult.Yes)
                {
                    return;
                }

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schId = await UserDataHelper.GetSchoolIdAsync();

                int id = period.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schId == null || schId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Same argument order as archive and recover, but through the deletion helper and
                // the "delete-data" route.
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { name = "Period" },
                    "delete-data",
                    "periods",
                    apiKey: apiKey,
                    schId.Value,
                    id,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Period>(result.DataJson);
                    // The classes table is reloaded as well as the periods sync, since the warning
                    // says connected records are removed too. InitializeAsync then reads both.
                    await RefetchData.ReloadTableAsync<Data.Entities.Class>("classes");
                    await InitializeAsync();
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                period.IsBusy = false;
                period.IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        private async Task ToggleDetails(SchoolClassModel schoolClass)
        {
            // Guards against opening details before any classes are loaded.
            if (SchoolClasses == null)
                return;

            SelectedDetail = schoolClass;

            // Awaited first because the course-unit list copied below comes from EditCourseUnits,
            // which this call prepares.
            await schoolClass.LoadEditCrsAsync();

            schoolClass.EditClassName = schoolClass.ClassName;
            // Each Edit selection is looked up in the page's own list by the stored id. It becomes
            // null when that list is null or has no match, for example for an archived teacher.
            schoolClass.EditSubject = Subjects?.FirstOrDefault(s => s.Id == schoolClass.SubjectId);
            schoolClass.EditEmployee = Employees?.FirstOrDefault(t => t.Id == schoolClass.TeacherId);
            schoolClass.EditYearLevel = YearLevels?.FirstOrDefault(l => l.Id == schoolClass.GradeId);
            schoolClass.EditClassroom = Classrooms?.FirstOrDefault(c => c.Id == schoolClass.ClassroomId);
            schoolClass.EditStream = Streams_?.FirstOrDefault(c => c.Id == schoolClass.StreamId);
            // CourseUnits is replaced with a copy of the class's units, so the checkbox list shows
            // the units for this class.
            CourseUnits = new ObservableCollection<CourseUnitModel>(schoolClass.EditCourseUnits);

            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            // Clearing SelectedDetail drops the reference to the class that was shown.
            SelectedDetail = null;
        }

        /// <summary>
        /// Returns null when SchoolClasses is null or no class has that id.
        /// </summary>
        private SchoolClassModel? GetClsById(int clsId)
            => SchoolClasses?.FirstOrDefault(b => b.Id == clsId);

        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                // "is null or <= 0" rejects both a missing selection and an id of zero or less.
                // For example, a placeholder item with Id 0 fails validation.
                if (string.IsNullOrWhiteSpace(AddClassName) ||
                    AddSubject?.Id is null or <= 0 ||
                    AddStream?.Id is null or <= 0 ||
                    AddEmployee?.Id is null or <= 0 ||
                    AddYearLevel?.Id is null or <= 0 ||
                    AddClassroom?.Id is null or <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid.",
                        "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                var schId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schId == null || schId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Only the ids of ticked CourseUnits are sent. A null CourseUnits becomes an empty
                // list and is caught by the check below.
                var selectedUnitIds = CourseUnits?.Where(y => y.IsSelected)
                    .Select(y => y.Id)
                    .ToList() ?? new List<int>();

                if (!selectedUnitIds.Any())
                {
                    MessageBox.Show("Please select at least one grade level.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Save to API and get result
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
                    {
                        sch_id = schId.Value,
                        grade_id = AddYearLevel?.Id,
                        name = AddClassName,
                        subject_id = AddSubject?.Id,
                        class_teacher_id = AddEmployee?.Id,
                        stream_id = AddStream?.Id,
                        classroom_id = AddClassroom?.Id,
                        units = selectedUnitIds
                    },
                    "classes",
                    apiKey: apiKey,
                    schId.Value,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    // After the class is synced, the employees and employee-stations tables are
                    // also reloaded from the API before InitializeAsync rebuilds the page.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Class>(result.DataJson);
                    await RefetchData.ReloadTableAsync<Data.Entities.Employee>("employees");
                    await RefetchData.ReloadTableAsync<Data.Entities.EmployeeStation>("employee-stations");
                    await InitializeAsync();

                    // Only the class name is cleared after success. The subject, stream, teacher,
                    // year level, classroom and unit choices stay as they were.
                    AddClassName = string.Empty;
                    
                    MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                // The class form is closed in finally, so it also closes after a validation
                // failure.
                IsFormVisible = false;
                _isInitialized = true;
            }
        }
    }
}
