/*
 * Drives an attendance screen by turning the year levels, school years, terms, students and
 * attendance rows held in AppCache into bindable collections, each led by a "Select" placeholder,
 * and filtering the attendance rows whenever a filter property changes. InitializeAsync builds the
 * lists and default selections and then sets the _isInitialized flag that the property-change
 * handlers check, so filters run only once the page is built. The term lists and the attendance
 * list are debounced, each with its own cancellation token, so the latest change wins. The add,
 * update, archive, unarchive and delete commands send a record through the API helpers, pass the
 * returned data to LocalDbSyncHelper and rebuild the page with InitializeAsync, clearing the flag
 * while they work.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Services;
using SchoolUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static SchoolUI.Utilities.ApiDataRecoveryHelper;
using static SchoolUI.Utilities.ApiDataUpdateHelper;
using static SchoolUI.Utilities.ApiDataArchiveHelper;
using static SchoolUI.Utilities.ApiDataDeletionHelper;
using static SchoolUI.Utilities.ApiDataSaveHelper;
using System.Globalization;

namespace SchoolUI.PageModels
{
    public partial class AttendancePageModel : ObservableObject
    {
        /// <summary>
        /// Module name passed as the last argument to every API helper call in the commands below.
        /// </summary>
        public string _module = "Attendance Module";

        [ObservableProperty]
        private bool isVisible = true;

        /// <summary>
        /// Starts true, is set false while a filter or term load runs, and is set true again when
        /// it ends. It moves opposite to IsFilterBusy.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        [ObservableProperty]
        private ObservableCollection<YearLevelModel> yearLevels;

        [ObservableProperty]
        private YearLevelModel selectedYearLevel;

        [ObservableProperty]
        private YearLevelModel addYearLevel;

        /// <summary>
        /// Date for new attendance records. AddData formats it as month/day/year and resets it to
        /// today after a successful save.
        /// </summary>
        [ObservableProperty]
        private DateTime? addDate = DateTime.Today;

        [ObservableProperty]
        private ObservableCollection<StudentModel> students;

        [ObservableProperty]
        private ObservableCollection<StudentModel> allStudents;

        [ObservableProperty]
        private StudentModel selectedStudent;

        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        [ObservableProperty]
        private SchoolYearModel addYear;

        [ObservableProperty]
        private SchoolYearModel selectedYear;

        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allSchoolTerms;

        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;

        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTermsTwo;

        [ObservableProperty]
        private SchoolTermModel addTerm;

        [ObservableProperty]
        private SchoolTermModel selectedTerm;

        [ObservableProperty]
        private ObservableCollection<StudentAttendanceModel> studentAttendances;

        [ObservableProperty]
        private StudentModel selectedStudentAttendance;

        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;

        [ObservableProperty]
        private DateTime? selectedDate = DateTime.Today;

        /// <summary>
        /// Archived attendance rows are hidden from the list unless this is true. Changing it
        /// re-runs the attendance filter.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived = false;

        [ObservableProperty]
        private string message;

        [ObservableProperty]
        private string searchText;

        /// <summary>
        /// Gate for the property-change handlers and for InitializeAsync. While false, selection
        /// changes don't start filtering, and InitializeAsync only rebuilds the page when it is
        /// false.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Each debounced loader owns its own token source, so cancelling one pending load never
        /// stops the others.
        /// </summary>
        private CancellationTokenSource _ayrstFilterCts;
        private CancellationTokenSource _syrstFilterCts;
        private CancellationTokenSource _attendanceFilterCts;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy;

        [RelayCommand]
        public async Task Refresh()
        {
            // The refresh button is hidden and the busy indicator shown for the whole reload, then
            // both are restored at the end.
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            // Both flags must be cleared first. With _isInitialized still true, InitializeAsync
            // would refresh the cache but return before rebuilding the page's lists.
            _isInitialized = false;
            AppCache.IsInitialized = false;

            await CacheInitializer.InitializeAsync();
            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }


        [ObservableProperty]
        private StudentAttendanceModel selectedDetail;

        [ObservableProperty]
        private bool isDetailsVisible;

        /// <summary>
        /// Builds every picker list from AppCache, picks defaults and ends with one attendance
        /// load. Refresh and each successful command call it, so it must work with _isInitialized
        /// false; it sets the flag true at the end.
        /// </summary>
        public async Task InitializeAsync()
        {
            // The cache flag is cleared before CacheInitializer runs, so every call of this method
            // goes through the initializer, even one that returns early below.
            AppCache.IsInitialized = false;

            await CacheInitializer.InitializeAsync();

            await Task.Delay(1500);

            // When the page is already built, only the cache work above takes place. The
            // collections and selections stay as they are.
            if (_isInitialized)
                return;

            var listYearLevels = AppCache.YearLevels
                .Select(e =>
                {
                    return new YearLevelModel(e);
                }).ToList();

            // Placeholder row with Id -1 and name "Select". The filters treat either value as "no
            // filter", and the add and update checks reject it because its Id is not positive.
            var selectDefault = new YearLevelModel(new YearLevel
            {
                Id = -1,
                LevelName = "Select"
            });

            listYearLevels.Insert(0, selectDefault);

            YearLevels = new ObservableCollection<YearLevelModel>(listYearLevels);

            // The default skips the placeholder. When the cache has no year levels, only the
            // placeholder exists and the default is null.
            var defaultYearLevel = YearLevels.FirstOrDefault(x => x.Id != -1);

            SelectedYearLevel = defaultYearLevel;
            AddYearLevel = defaultYearLevel;

            var listSchoolYears = AppCache.Years
                .Select(e =>
                {
                    return new SchoolYearModel(e);
                }).ToList();

            var selectDefault1 = new SchoolYearModel(new SchoolYear
            {
                Id = -1,
                YearName = "Select"
            });

            listSchoolYears.Insert(0, selectDefault1);

            SchoolYears = new ObservableCollection<SchoolYearModel>(listSchoolYears);
            // Prefers the year marked current, compared case-insensitively, then the first real
            // year. For [Select, A (No), B (yes)] this gives B; with only the placeholder it gives
            // null.
            var defaultSchoolYear = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                                    ?? SchoolYears.FirstOrDefault(x => x.Id != -1);

            SelectedYear = defaultSchoolYear;
            AddYear = defaultSchoolYear;

            var listSchoolTerms = AppCache.Terms
                .Select(e =>
                {
                    return new SchoolTermModel(e);
                }).ToList();

            var selectDefault2 = new SchoolTermModel(new SchoolTerm
            {
                Id = -1,
                Summary = "Select"
            });

            listSchoolTerms.Insert(0, selectDefault2);

            // Three separate collections share the same term items. AllSchoolTerms is the master
            // list, SchoolTerms serves the filter bar and SchoolTermsTwo the add form, so
            // narrowing one leaves the others as they were.
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(listSchoolTerms);
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Same current-first rule as the years, applied to the full term list before any year
            // filtering.
            var defaultSchoolTerm = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                                    ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);

            SelectedTerm = defaultSchoolTerm;
            AddTerm = defaultSchoolTerm;

            var listStudents = AppCache.Students
                .Select(e =>
                {
                    return new StudentModel(e);
                }).ToList();

            // Students used to resolve a record's student by Id in ToggleDetails. Archived
            // students are kept here, unlike in Students.
            AllStudents = new ObservableCollection<StudentModel>(listStudents);

            // The flag is set only after all default selections are assigned, so the attendance
            // list is filtered once here rather than once per assignment. The load is awaited, so
            // the list is rebuilt when this method returns.
            _isInitialized = true;
            await LoadAttendanceAsync();
        }

        /// <summary>
        /// Narrows the add form's term list to the terms of AddYear after 300 ms without a newer
        /// call. Each call cancels the previous one's token, so if three year changes arrive 100 ms
        /// apart, only the third reaches the filter.
        /// </summary>
        private async Task LoadAddYearTermsAsync()
        {
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;

            try
            {
                // Debounce wait. A cancellation raised here or at the checks below ends the method
                // in the empty catch, with no list replaced.
                await Task.Delay(300, token);

                IsFilterBusy = true;
                IsScreenBusy = false;

                var selectedYearId = AddYear?.Id;

                // A null master list gives an empty source instead of an exception.
                var source = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                // A null AddYear or the placeholder (-1) keeps every term. Otherwise only terms
                // whose YearId equals the year's Id pass; the placeholder term is dropped unless
                // its YearId matches.
                var filteredTerms = source
                    .Where(b =>
                        (!selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // The list is replaced, not edited in place, and the add form's term is reset to
                // its first item, or null when no term belongs to the year.
                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filteredTerms);
                AddTerm = SchoolTermsTwo.FirstOrDefault();

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Same debounce and filter as LoadAddYearTermsAsync, but keyed on SelectedYear and feeding
        /// the filter bar's SchoolTerms. It doesn't touch the busy flags.
        /// </summary>
        private async Task LoadSelectedYearTermsAsync()
        {
            _syrstFilterCts?.Cancel();
            _syrstFilterCts = new CancellationTokenSource();
            var token = _syrstFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                var selectedYearId = SelectedYear?.Id;
                var source = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                var filteredTerms = source
                    .Where(b => (!selectedYearId.HasValue || selectedYearId == -1 || b.YearId == selectedYearId))
                    .ToList();

                token.ThrowIfCancellationRequested();

                SchoolTerms = new ObservableCollection<SchoolTermModel>(filteredTerms);
                // Replacing SelectedTerm fires OnSelectedTermChanged, which starts another
                // attendance load when the page is built.
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Rebuilds the add form's student list from AppCache for the level in AddYearLevel. New
        /// StudentModel objects are made on every call, so a change of level clears all IsSelected
        /// ticks.
        /// </summary>
        private async Task LoadStudentsAsync()
        {
            var listYearLevelName = AddYearLevel?.LevelName;

            List<StudentModel> list;

            // The placeholder level gives an empty list, so no students can be picked until a real
            // level is chosen.
            if (listYearLevelName == "Select")
            {
                list = new List<StudentModel>();
            }
            else
            {
                // Archived students are always left out. A null level name keeps all active
                // students; otherwise CurrentGrade must equal the level name exactly.
                list = AppCache.Students
                    .Select(s => new StudentModel(s))
                    .Where(b => !b.Archived && (listYearLevelName is null || b.CurrentGrade == listYearLevelName))
                    .ToList();
            }

            Students = new ObservableCollection<StudentModel>(list);
        }

        /// <summary>
        /// Rebuilds StudentAttendances from AppCache.StudentAttendance using every filter property
        /// at once. It is debounced by 100 ms, and each call cancels the previous pending one.
        /// </summary>
        private async Task LoadAttendanceAsync()
        {
            _attendanceFilterCts?.Cancel();
            _attendanceFilterCts = new CancellationTokenSource();
            var token = _attendanceFilterCts.Token;

            try
            {
                await Task.Delay(100, token); // debounce typing

                // Set only after the wait has passed, so a cancelled call never changes the busy
                // flags.
                IsScreenBusy = false;
                IsFilterBusy = true;

                var selectedYearName = SelectedYear?.Name;
                var selectedTermId = SelectedTerm?.Id;
                var selectedYearLevelName = SelectedYearLevel?.LevelName;
                // The search text is trimmed and lowercased once here. The row names are
                // lowercased inside the filter, so the match ignores case.
                var searchTextChar = SearchText?.Trim().ToLower();
                // The invariant culture keeps the "/" of the format on every machine. The match
                // against AttendanceDate is a plain string comparison, so the stored value must
                // use the same month/day/year form without leading zeros. A null SelectedDate
                // removes the date filter.
                var selectedDateString = SelectedDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture);

                var attendances = AppCache.StudentAttendance;

                token.ThrowIfCancellationRequested();

                // Each condition passes when its filter is unset or a placeholder. Year and level
                // match by name and term by Id. A search of "  Ann " becomes "ann" and matches
                // "Joanne Smith"; rows with null names never match a search. Rows count as
                // archived only when IsArchived is "yes" in any case, so a null value keeps the
                // row visible.
                var list = attendances
                    .Where(b =>
                        (string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || b.YearName == selectedYearName) &&
                        ((!selectedTermId.HasValue || selectedTermId == -1) || b.AcademicTermId == selectedTermId) &&
                        (string.IsNullOrEmpty(selectedYearLevelName) || selectedYearLevelName == "Select" || b.GradeName == selectedYearLevelName) &&
                        (string.IsNullOrWhiteSpace(searchTextChar) || b.StudentNames?.ToLower().Contains(searchTextChar) == true) &&
                        (string.IsNullOrEmpty(selectedDateString) || b.AttendanceDate == selectedDateString) &&
                        (IncludeArchived || b.IsArchived?.ToLower() != "yes"))
                    .Select(a => new StudentAttendanceModel(a))
                    .ToList();

                token.ThrowIfCancellationRequested();

                // The collection is swapped rather than edited, and only after the last
                // cancellation check, so a superseded call never replaces a newer result.
                StudentAttendances = new ObservableCollection<StudentAttendanceModel>(list);

                IsScreenBusy = true;
                IsFilterBusy = false;

            }
            catch (OperationCanceledException)
            {
            }


        }

        /// <summary>
        /// The partial handlers below run on each generated property change. They return void, so
        /// the load task is started and not awaited; the debounce token makes the latest call the
        /// one that applies.
        /// </summary>
        partial void OnSelectedYearLevelChanged(YearLevelModel value)
        {
            if (_isInitialized)
                LoadAttendanceAsync();
        }

        /// <summary>
        /// No _isInitialized check here, so the student list is rebuilt even while InitializeAsync
        /// or a command is assigning AddYearLevel.
        /// </summary>
        partial void OnAddYearLevelChanged(YearLevelModel value)
        {
            LoadStudentsAsync();
        }

        /// <summary>
        /// Besides reloading the attendance list, this narrows the add form's terms to the new
        /// year, which replaces AddTerm.
        /// </summary>
        partial void OnAddYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                LoadAttendanceAsync();
                LoadAddYearTermsAsync();
            }
        }

        /// <summary>
        /// Reloads the list and narrows the filter bar's terms. The term change that follows
        /// triggers one more attendance load, which the debounce merges with this one.
        /// </summary>
        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                LoadAttendanceAsync();
                LoadSelectedYearTermsAsync();
            }
        }

        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized)
                LoadAttendanceAsync();
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
                LoadAttendanceAsync();
        }

        partial void OnSelectedDateChanged(DateTime? value)
        {
            if (_isInitialized)
                LoadAttendanceAsync();
        }

        partial void OnSearchTextChanged(string value)
        {
            if (_isInitialized)
                LoadAttendanceAsync();
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            // Shows or hides the add form. AddData also hides it in its finally block.
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Fills the edit fields of the chosen row from its stored Ids and strings and opens the
        /// details panel. The edit fields take items from the same collections the pickers display,
        /// matched by Id.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(StudentAttendanceModel studentAttendance)
        {
            // Nothing happens before the attendance list exists, so the details panel can't open
            // during the first load.
            if (StudentAttendances is null) return;

            SelectedDetail = studentAttendance;

            var yearId = studentAttendance.YearId;
            var termId = studentAttendance.TermId;
            var studentId = studentAttendance.StudentId;
            var yearLevelId = studentAttendance.GradeId;

            // A lookup that finds no item, or a null collection, leaves the matching edit field
            // null. UpdateData then rejects the save.
            studentAttendance.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == yearId);
            // Looked up in SchoolTerms, which holds only the selected year's terms once the filter
            // bar's year has narrowed it.
            studentAttendance.EditTerm = SchoolTerms?.FirstOrDefault(t => t.Id == termId);
            studentAttendance.EditStudent = AllStudents?.FirstOrDefault(s => s.Id == studentId);
            studentAttendance.EditYearLevel = YearLevels?.FirstOrDefault(l => l.Id == yearLevelId);

            // Parsed with the invariant culture, which reads the month/day/year text written
            // elsewhere in this class. If parsing fails, EditDate keeps its earlier value.
            if (DateTime.TryParse(studentAttendance.AtDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate))
            {
                studentAttendance.EditDate = parsedDate;
            }

            // Case-insensitive, so "Present" and "PRESENT" give true, while "Absent" or null give
            // false.
            studentAttendance.IsPresent = studentAttendance.AtStatus?.ToLower() == "present";

            studentAttendance.EditAbsenceReason = studentAttendance.AbsenceReason;

            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// Finds a row in the current attendance list by Id. It returns null before the list is
        /// built or when the row is filtered out.
        /// </summary>
        private StudentAttendanceModel GetClsById(int clsId)
        {
            if (studentAttendances == null)
                return null;

            return StudentAttendances.FirstOrDefault(b => b.Id == clsId);
        }

        /// <summary>
        /// Saves one attendance record per ticked student for the add form's year, term, level and
        /// date. Every early return still reaches the finally block, which closes the form and sets
        /// _isInitialized back to true.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                IsVisible = false;
                IsBusy = true;
                // Cleared so InitializeAsync rebuilds the page after the save and selection
                // changes made on the way don't start filters.
                _isInitialized = false;

                // Validate required inputs
                if (AddYear?.Id is null or <= 0 ||
                    AddTerm?.Id is null or <= 0 ||
                    AddYearLevel?.Id is null or <= 0)
                {
                    // A null pick or the placeholder (Id -1) fails the check above, since the Id
                    // must be positive.
                    MessageBox.Show("All fields are required and must be valid.",
                                    "Validation Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                // A missing key or a school Id that is null, zero or negative stops the save
                // before any request is sent.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // Only ticked students from the list currently shown are sent. A null list gives
                // an empty list, which is rejected just below.
                var studentIdsList = students?.Where(y => y.IsSelected)
                    .Select(y => y.Id)
                    .ToList() ?? new();

                if (!studentIdsList.Any())
                {
                    MessageBox.Show("Please select at least one student.",
                                    "Validation Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                // The date goes out as month/day/year in the invariant culture, the same form the
                // attendance filter compares against. A null AddDate sends a null date.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    new
                    {
                        schoolId = schoolId.Value,
                        yearId = AddYear!.Id,
                        termId = AddTerm!.Id,
                        gradeId = AddYearLevel!.Id,
                        attendanceDate = AddDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                        studentIdsList
                    },
                    "student-attendance",
                    apiKey,
                    schoolId.Value,
                    _module);

                // Success alone is not enough. Without returned data, nothing is synced and the
                // error branch shows the helper's message.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Attendance>(result.DataJson);

                    AddDate = DateTime.Today;

                    // Clears the ticks on the current objects before InitializeAsync rebuilds the
                    // page.
                    foreach (var student in Students)
                    {
                        student.IsSelected = false;
                    }

                    // InitializeAsync runs with _isInitialized false, so it rebuilds all lists and
                    // selections. It sets the flag back to true when it finishes.
                    await InitializeAsync();

                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                // Runs after success, failure, validation returns and exceptions alike. The form
                // is closed in every case.
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                _isInitialized = true;
            }
        }


        /// <summary>
        /// Sends the edited fields of one row and, on success, reloads the page and points the
        /// filters back at the record's year, term, level and date so it stays in view.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(StudentAttendanceModel studentAttendance)
        {
            try
            {
                studentAttendance.IsVisible = false;
                studentAttendance.IsBusy = true;
                // Only the row's own busy flags are used here. Clearing the page flag stops the
                // selection changes during the reload from starting filters early.
                _isInitialized = false;

                // Validate inputs
                if (studentAttendance.EditYear?.Id is null or <= 0 ||
                    studentAttendance.EditStudent?.Id is null or <= 0 ||
                    studentAttendance.EditTerm?.Id is null or <= 0 ||
                    studentAttendance.EditYearLevel?.Id is null or <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid.",
                                    "Validation Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                // Id of the row being edited, passed to UpdateAndSyncAsync along with the new
                // values.
                var localDbRecordId = studentAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // The status goes out as "Present" or "Absent" from the IsPresent checkbox, and
                // the date as month/day/year in the invariant culture.
                var result = await UpdateAndSyncAsync(
                       new
                       {
                           schoolId = schoolId.Value,
                           yearId = studentAttendance.EditYear.Id,
                           termId = studentAttendance.EditTerm.Id,
                           studentId = studentAttendance.EditStudent.Id,
                           gradeId = studentAttendance.EditYearLevel.Id,
                           attendanceDate = studentAttendance.EditDate?.ToString("M/d/yyyy", CultureInfo.InvariantCulture),
                           atStatus = studentAttendance.IsPresent ? "Present" : "Absent",
                           absenceReason = studentAttendance.EditAbsenceReason
                       },
                       "student-attendance",
                       apiKey,
                       schoolId.Value,
                       localDbRecordId,
                       _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Attendance>(result.DataJson);
                    await InitializeAsync();

                    // InitializeAsync has already set _isInitialized true, so each of these
                    // assignments triggers the debounced attendance load. The year change also
                    // narrows the filter bar's terms. The lookups use the stored YearId, TermId
                    // and GradeId.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == studentAttendance.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == studentAttendance.TermId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == studentAttendance.GradeId);
                    // The date filter moves to the edited date, so the list shows the day the
                    // record now belongs to.
                    SelectedDate = studentAttendance.EditDate;

                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                studentAttendance.IsBusy = false;
                studentAttendance.IsVisible = true;
                _isInitialized = true;

                // The list has been rebuilt with new objects, so the open details panel is
                // refilled from the fresh row with the same Id. If that row is filtered out, the
                // panel keeps the old object.
                var updatedCls = GetClsById(studentAttendance.Id);
                if (updatedCls != null && !ReferenceEquals(updatedCls, studentAttendance))
                    ToggleDetails(updatedCls);
            }
        }

        /// <summary>
        /// Marks one row as archived through the API and reloads the page. With IncludeArchived
        /// false, the row drops out of the list after the reload.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(StudentAttendanceModel studentAttendance)
        {
            try
            {
                studentAttendance.IsVisible = false;
                studentAttendance.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var localDbRecordId = studentAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // Sends only the table name, with "archive-data" and "student-attendance" naming
                // the endpoints and localDbRecordId naming the row.
                var result = await ArchiveAndSyncAsync(
                       new { TableName = "Attendance" },
                       "archive-data",
                       "student-attendance",
                       apiKey,
                       schoolId.Value,
                       localDbRecordId,
                       _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Attendance>(result.DataJson);
                    await InitializeAsync();

                    // Restores the record's year, term and level as filters after InitializeAsync
                    // has reset them to their defaults.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == studentAttendance.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == studentAttendance.TermId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == studentAttendance.GradeId);

                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                studentAttendance.IsBusy = false;
                studentAttendance.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Reverses ArchiveData through the "recover-data" endpoint, then reloads the page and
        /// filters it to the record's context, just as ArchiveData does.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(StudentAttendanceModel studentAttendance)
        {
            try
            {
                studentAttendance.IsVisible = false;
                studentAttendance.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var localDbRecordId = studentAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // Same payload shape as archiving: the table name plus the row Id.
                var result = await UnarchiveAndSyncAsync(
                       new { TableName = "Attendance" },
                       "recover-data",
                       "student-attendance",
                       apiKey,
                       schoolId.Value,
                       localDbRecordId,
                       _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Attendance>(result.DataJson);
                    await InitializeAsync();

                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == studentAttendance.YearId);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.Id == studentAttendance.TermId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == studentAttendance.GradeId);

                    MessageBox.Show(result.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                studentAttendance.IsBusy = false;
                studentAttendance.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Deletes one row after a Yes/No warning. Unlike the other row commands, its finally block
        /// always closes the details panel, even when the user answers No.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(StudentAttendanceModel studentAttendance)
        {
            try
            {
                studentAttendance.IsVisible = false;
                studentAttendance.IsBusy = true;
                _isInitialized = false;

                // The dialog opens after the row's busy state is set, so the row shows as busy
                // while the question is open.
                var result = MessageBox.Show(
                    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                // A return inside the try still runs the finally block, which restores the row and
                // sets _isInitialized back to true.
                if (result != MessageBoxResult.Yes)
                    return;


                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var localDbRecordId = studentAttendance.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null or <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.",
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    return;
                }

                // The same table name payload as archive and unarchive, sent through the
                // "delete-data" endpoint.
                var deleteResult = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                       new { TableName = "Attendance" },
                       "delete-data",
                       "student-attendance",
                       apiKey,
                       schoolId.Value,
                       localDbRecordId,
                       _module);

                // The deletion result is passed to the sync helper like the other commands before
                // the page is rebuilt. The filters are not restored afterwards, so they return to
                // InitializeAsync's defaults.
                if (deleteResult.Success && deleteResult.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Attendance>(deleteResult.DataJson);
                    await InitializeAsync();
                    MessageBox.Show(deleteResult.Message,
                                    "Success",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(deleteResult.Message,
                                    "Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An unexpected error occurred: {ex.Message}",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
            finally
            {
                // The row is reset even after a successful delete, though the list has already
                // been rebuilt with new objects by then.
                studentAttendance.IsBusy = false;
                studentAttendance.IsVisible = true;
                SelectedDetail = null;
                IsDetailsVisible = false;
                _isInitialized = true;
            }
        }
    }
}
