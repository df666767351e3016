/*
 * Backs a graduates screen. It builds year-level, school-year and student pickers from AppCache,
 * shows a filtered list of graduate records, lists graduation candidates for a chosen level and
 * year, and sends add, update, archive, unarchive and delete requests through the Api*Helper
 * classes. InitializeAsync must run first: it fills the pickers, each headed by a "Select"
 * placeholder with Id -1, then sets _isInitialized so that later changes to the selections, search
 * text or archive toggle call one of two debounced filter methods. Each filter cancels its
 * previous run through its own CancellationTokenSource and replaces its bound collection with a
 * new one. After a successful request, each command syncs the returned JSON into the local
 * database and reruns InitializeAsync, clearing _isInitialized first so that the reload is not
 * skipped.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class GraduatePageModel : ObservableObject
    {
        /// <summary>
        /// Year-level picker items, rebuilt on each full initialization, with the Id -1 "Select"
        /// placeholder at index 0.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<YearLevelModel> yearLevels;

        /// <summary>
        /// Year-level filter for the graduates list. Setting it after initialization reruns
        /// LoadGraduatesAsync, and an Id of -1 disables the level filter.
        /// </summary>
        [ObservableProperty]
        private YearLevelModel selectedYearLevel;

        /// <summary>
        /// Year level chosen on the add form. Changing it reloads the candidate list in Students.
        /// It starts as the placeholder, so the add form must get a real level before AddData
        /// passes validation.
        /// </summary>
        [ObservableProperty]
        private YearLevelModel addYearLevel;

        /// <summary>
        /// Graduation candidates built by LoadGraduationCandidatesAsync. AddData reads their
        /// per-student graduation status, honors and remarks to build its payload.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StudentModel> students;

        /// <summary>
        /// Every cached student, unfiltered, used by ToggleDetails to find the edit-form student by
        /// Id.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<StudentModel> allStudents;

        [ObservableProperty]
        private StudentModel selectedStudent;


        /// <summary>
        /// School-year picker items, rebuilt on each full initialization, with the Id -1 "Select"
        /// placeholder at index 0.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        /// <summary>
        /// School year chosen on the add form. Changing it reloads the candidates, and
        /// InitializeAsync sets it to the same year as SelectedYear.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel addYear;

        /// <summary>
        /// School-year filter for the graduates list. Setting it after initialization reruns
        /// LoadGraduatesAsync.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel selectedYear;

        /// <summary>
        /// Fixed option list whose first entry, "Select", matches the default of
        /// selectedGraduationStatus below.
        /// </summary>
        public ObservableCollection<string> GraduationStatus { get; } = new ObservableCollection<string> { "Select", "Pending", "Confirmed", "Revoked" };

        [ObservableProperty]
        private string selectedGraduationStatus = "Select";

        /// <summary>
        /// Fixed honors option list, headed by the same "Select" default used by
        /// selectedHonorsStatus.
        /// </summary>
        public ObservableCollection<string> GradHonorsStatus { get; } = new ObservableCollection<string> { "Select", "PASS", "MERIT", "DISTINCTION" };

        [ObservableProperty]
        private string selectedHonorsStatus = "Select";

        /// <summary>
        /// Filtered graduate records shown in the list. Each filter pass replaces the whole
        /// collection rather than editing it in place.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<GraduateModel> graduates;

        /// <summary>
        /// Shows or hides the add form. ToggleFormVisibility flips it, and a successful AddData
        /// closes it.
        /// </summary>
        [ObservableProperty]
        private bool isFormVisible;

        /// <summary>
        /// IsVisible and IsBusy swap while AddData runs, and the finally block always restores
        /// them.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;

        /// <summary>
        /// Starts true. Both filter methods set it false while they work and back to true when they
        /// finish, the opposite of IsFilterBusy.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// Gates every change handler at the bottom of the class and makes InitializeAsync return
        /// early once it is set. Commands clear it before reloading and set it again in their
        /// finally blocks.
        /// </summary>
        private bool _isInitialized = false;

        [ObservableProperty]
        private string message;

        [ObservableProperty]
        private string searchText;

        /// <summary>
        /// When false, LoadGraduatesAsync hides records whose IsArchived is "yes" in any letter
        /// case.
        /// </summary>
        [ObservableProperty]
        private bool includeArchived = false;

        [ObservableProperty]
        private bool isExamVisible = false;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy;

        /// <summary>
        /// Graduate whose details panel is open. ToggleDetails sets it and CloseDetails clears it.
        /// </summary>
        [ObservableProperty]
        private GraduateModel selectedDetail;
        [ObservableProperty]
        private bool isDetailsVisible;

        [ObservableProperty]
        private string program;

        /// <summary>
        /// Graduation date for the add form, defaulting to today. AddData sends it as yyyy-MM-dd,
        /// or null when it has been cleared.
        /// </summary>
        [ObservableProperty]
        private DateTime? date = DateTime.Today;

        [ObservableProperty]
        private string honors;

        private bool _isInternalUpdate = false;

        /// <summary>
        /// Module label passed to every Api*Helper call in this class.
        /// </summary>
        public string _module = "Graduate Module";

        /// <summary>
        /// Each filter method has its own token source, so a candidate reload never cancels a
        /// pending graduates reload, and the reverse is also true.
        /// </summary>
        private CancellationTokenSource? _candidatesFilterCts;
        private CancellationTokenSource? _graduatesFilterCts;

        /// <summary>
        /// Rebuilds the page from scratch. _isInitialized is cleared so that InitializeAsync does
        /// not return early, and the refresh button is hidden with its busy indicator shown until
        /// the reload finishes.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            SchoolUI.Utilities.AppCache.IsInitialized = false;
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;

            // Re-run startup logic
            SchoolUI.Utilities.AppCache.IsInitialized = false;
            // This call re-runs the cache load. InitializeAsync then calls it again before
            // rebuilding the page.
            await CacheInitializer.InitializeAsync();
            await InitializeAsync(); // your reload logic
            IsRefreshVisible = true;
            IsRefreshBusy = false;
            // AppCache is marked initialized only after both loads complete. InitializeAsync
            // itself leaves the flag false.
            SchoolUI.Utilities.AppCache.IsInitialized = true;
        }
        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Loads the cache, then, unless the page is already initialized, rebuilds the pickers and
        /// student list and finishes with an awaited graduates filter. Property assignments made
        /// here happen while _isInitialized is false, so they start no filter runs of their own.
        /// The one filter run comes at the end.
        /// </summary>
        public async Task InitializeAsync()
        {
            SchoolUI.Utilities.AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            // The fixed 1.5-second pause runs on every call, including those that return at the
            // next check.
            await Task.Delay(1500);

            // A repeat call returns here after the cache load and pause, without touching any
            // collection. The commands clear _isInitialized beforehand so that their reload gets
            // past this check.
            if (_isInitialized) return;

            // Year Levels
            var levels = AppCache.YearLevels.Select(e => new YearLevelModel(e)).ToList();
            // The placeholder uses Id -1. LoadGraduatesAsync reads -1 as "no filter", and AddData
            // and UpdateData reject it because they require Ids above 0.
            var selectLevel = new YearLevelModel(new YearLevel { Id = -1, LevelName = "Select" });
            levels.Insert(0, selectLevel);

            YearLevels = new ObservableCollection<YearLevelModel>(levels);
            // The level filter defaults to the first real level, not the placeholder. With no
            // cached levels this leaves it null, which LoadGraduatesAsync also treats as no
            // filter.
            SelectedYearLevel = YearLevels.FirstOrDefault(x => x.Id != -1);
            // The add form starts on the placeholder, so the candidate list stays as it was until
            // a real level is picked.
            AddYearLevel = selectLevel;

            // Academic Years
            var years = AppCache.Years.Select(e => new SchoolYearModel(e)).ToList();
            var selectYear = new SchoolYearModel(new SchoolYear { Id = -1, YearName = "Select" });
            years.Insert(0, selectYear);

            SchoolYears = new ObservableCollection<SchoolYearModel>(years);

            // Prefers the year whose IsCurrent is "Yes" in any letter case, otherwise the first
            // real year. Example: years 2023 (IsCurrent "no") and 2024 (IsCurrent "YES") select
            // 2024.
            var activeYear = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase))
                             ?? SchoolYears.FirstOrDefault(x => x.Id != -1);

            // Both the list filter and the add form start on the same year.
            SelectedYear = AddYear = activeYear;

            // Students
            var studentsAll = AppCache.Students;
            // A full student list is kept apart from the filtered Students so that the edit form
            // can show any student, not only the current candidates.
            AllStudents = new ObservableCollection<StudentModel>(studentsAll.Select(s => new StudentModel(s)));

            // Set before the filter call so that later selection changes trigger filtering again.
            // LoadGraduatesAsync itself does not read this flag.
            _isInitialized = true;

            // Initial filter call
            await LoadGraduatesAsync();
        }


        /// <summary>
        /// Rebuilds Students as the active students holding a current grade record for the add
        /// form's level and year. It waits 300 ms first, and a newer call cancels the wait, so
        /// quick changes to level and year lead to one rebuild. A cancelled run exits silently
        /// before touching any property.
        /// </summary>
        private async Task LoadGraduationCandidatesAsync()
        {
            // Cancel previous filter task
            _candidatesFilterCts?.Cancel();
            // Cancelling the previous source stops any run still inside its delay. Only the most
            // recent call gets past the wait.
            _candidatesFilterCts = new CancellationTokenSource();
            var token = _candidatesFilterCts.Token;

            try
            {
                // Simulate debounce when algo is filtering when typing many keys
                await Task.Delay(300, token);

                // Cancellation check before heavy work
                IsFilterBusy = true;
                // Set as a pair with IsFilterBusy, and reversed at the end of the try block.
                IsScreenBusy = false;

                // These Ids are compared as-is, so the -1 placeholder gets no special case here,
                // unlike in LoadGraduatesAsync.
                var selectedLevelId = AddYearLevel?.Id;
                var selectedYearId = AddYear?.Id;


                // Step 1: Filter assessments by levelId and yearId
                var matchingClasses = AppCache.StudentGrades
                    .Where(cls => cls.LevelId == selectedLevelId
                               && cls.AcademicYearId == selectedYearId
                               && cls.IsCurrentGrade == "Yes")
                    .ToList();

                // Step 2: Get studentIds from matching assessments
                var matchingStudentIds = matchingClasses
                    .Where(c => c.StudentId.HasValue)
                    .Select(c => c.StudentId.Value)
                    .ToHashSet();

                // Step 3: Get all students
                var allStudents = AppCache.Students;

                // If you want to show only students with matching result grades:
                var filtered = allStudents
                    .Where(student => student.Status == "Active")
                    .Select(s => new StudentModel(s))
                    .ToList()
                    .Where(student => matchingStudentIds.Contains(student.Id))
                    .ToList();

                // Matching uses exact strings: "Active" for status and "Yes" for IsCurrentGrade.
                // Grade rows without a StudentId are dropped before the Id set is built. Example:
                // grades for students 4, 7 and null, with student 7 inactive, give Students = [4].
                Students = new ObservableCollection<StudentModel>(filtered);

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException)
            {
                // Task was cancelled, do nothing or optionally log
            }
        }



        // 2. PRIVATE LOAD METHOD (On-demand)
        private async Task LoadGraduatesAsync()
        {
            // Cancel previous filter task
            _graduatesFilterCts?.Cancel();
            // The same cancel-and-replace debounce as the candidate filter, with a 100 ms wait.
            // Typing three letters within 100 ms therefore runs the filter once, on the final
            // text.
            _graduatesFilterCts = new CancellationTokenSource();
            var token = _graduatesFilterCts.Token;

            try
            {
                // Simulate debounce when algo is filtering when typing many keys
                await Task.Delay(100, token);

                // Cancellation check before heavy work
                IsScreenBusy = false;
                // A run cancelled after this point leaves both flags as set here. The newer run
                // that cancelled it resets them when it completes.
                IsFilterBusy = true; // start loader UI

                // Step 3: Simulate filtering
                var selectedYearId = SelectedYear?.Id;
                // A null level, or the placeholder's -1, turns the level test into a pass for
                // every record. The year is handled the same way.
                var selectedLevelId = SelectedYearLevel?.Id;
                // The search text is trimmed and lower-cased once, then matched as a substring of
                // the lower-cased StudentNames. Example: "  Ann " becomes "ann" and matches
                // "Joanna Smith". Records with null names fail any non-blank search.
                var searchTextChar = SearchText?.Trim().ToLower();

                var allAssessments = AppCache.Graduates;

                // Step 2: Check for cancel
                token.ThrowIfCancellationRequested();

                // All four tests must pass: archive state (null IsArchived counts as not
                // archived), year, level and name search. Every surviving record is wrapped in a
                // new GraduateModel.
                var filtered = allAssessments
                .Where(b =>
                    (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                    (!selectedYearId.HasValue || selectedYearId == -1 ||
                         b.AcademicYearId == selectedYearId.Value) &&
                    (!selectedLevelId.HasValue || selectedLevelId == -1 ||
                         b.YearLevelId == selectedLevelId.Value) &&
                    (string.IsNullOrWhiteSpace(searchTextChar) ||
                         (b.StudentNames?.ToLower().Contains(searchTextChar) ?? false))
                )
                .Select(a => new GraduateModel(a))
                .ToList();

                // Step 4: Check for cancel before writing to UI (optional)
                token.ThrowIfCancellationRequested();

                // Step 5: Display filtered results
                Graduates = new ObservableCollection<GraduateModel>(filtered);

                // Flags are reset only on the path that completed, not after a cancellation.
                IsScreenBusy = true;
                IsFilterBusy = false; // done
            }
            catch (OperationCanceledException)
            {
                // Task was cancelled, ignore
            }
        }
        /// <summary>
        /// Opens the details panel for one graduate. It copies each stored value into its matching
        /// Edit* property, so the form edits copies and leaves the stored fields untouched until a
        /// save reloads them. Year, level and student are looked up by Id in the current picker
        /// collections, so the pickers receive the same instances they hold. An Id with no match
        /// gives null.
        /// </summary>
        [RelayCommand]
        private async Task ToggleDetails(GraduateModel ex)
        {
            // With no graduates loaded there is nothing to show, so the panel stays closed.
            if (Graduates == null) return;

            SelectedDetail = ex;
            ex.EditYear = SchoolYears?.FirstOrDefault(y => y.Id == ex.YearId);
            ex.EditLevel = YearLevels?.FirstOrDefault(y => y.Id == ex.YearLevelId);

            ex.EditStudent = AllStudents?.FirstOrDefault(s => s.Id == ex.StudentId);
            ex.EditDate = ex.GraduationDate;
            ex.EditProgram = ex.ProgramCompleted;
            ex.EditHonors = ex.Honors;
            ex.EditStatus = ex.GraduationStatus;
            ex.EditRemarks = ex.Remarks;


            IsDetailsVisible = true;
        }
        [RelayCommand]
        private void CloseDetails()
        {
            // The panel is hidden before the selection is cleared.
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        /// <summary>
        /// Finds a graduate by Id in the current list. Returns null when the list is missing or
        /// holds no record with that Id.
        /// </summary>
        private GraduateModel? GetClsById(int exId)
        {

            if (Graduates == null) return null;

            return Graduates.FirstOrDefault(b => b.Id == exId);

        }

        /// <summary>
        /// Saves graduation records for every candidate in Students under the add form's year,
        /// level, date and program. It validates the picks and credentials, posts through
        /// ApiDataSaveHelper, syncs the returned JSON locally and reloads the page. Every early
        /// return still passes through the finally block, which restores the form's visibility and
        /// busy state and re-arms the change handlers.
        /// </summary>
        [RelayCommand]
        public async Task AddData()
        {
            try
            {

                IsVisible = false;
                IsBusy = true;
                // Cleared so that the InitializeAsync call after a save rebuilds everything
                // instead of returning early.
                _isInitialized = false;


                var selectedLevelId = AddYearLevel?.Id;
                var selectedYearId = AddYear?.Id;
                // A lifted comparison with null is false, so a null pick, the -1 placeholder and 0
                // all fail here. Example: AddYearLevel.Id = -1 gives -1 > 0 false, and the warning
                // is shown.
                if (!(selectedLevelId > 0) || !(selectedYearId > 0))
                {
                    System.Windows.MessageBox.Show(
                        "All fields are required and must be valid.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                // Requires a non-blank API key and a positive school Id. Values from
                // UserDataHelper are checked here before any request is made.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    System.Windows.MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    // The finally block still runs after this return.
                    return;
                }

                // Collect graduation details from all student models in the collection
                var details = Students?
                    .Select(s => new { s.Id, s.GraduationStatus, s.HonorsStatus, s.Remarks })
                    .ToList() ?? new();

                // Optional: Abort if no scores were entered
                if (!details.Any())
                {
                    System.Windows.MessageBox.Show(
                        "Please enter valid numeric scores (0–100) and grading for at least one student.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    return;
                }

                // Build payload
                var payloadData = new
                {
                    schoolId = schoolId.Value,
                    year = AddYear?.Id,
                    level = AddYearLevel?.Id,
                    date = this.Date?.ToString("yyyy-MM-dd"),
                    program = this.Program,
                    details
                };

                // The anonymous payload carries each student's Id, GraduationStatus, HonorsStatus
                // and Remarks as the details list.
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                    payloadData,
                    "graduates",
                    apiKey,
                    schoolId.Value,
                    _module
                );

                // Success also requires returned data, since that JSON is what gets synced into
                // the local Graduate table.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Graduate>(result.DataJson);
                    // The reload happens with _isInitialized still false, so the full
                    // InitializeAsync path runs and ends with a fresh graduates filter.
                    await InitializeAsync();
                    this.IsFormVisible = false;

                    MessageBox.Show(
                        result.Message
                    ?? "Record saved successfully!",
                        "Success",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );

                }
                else
                {
                    System.Windows.MessageBox.Show(
                        result.Message ?? "Failed to save record.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    $"An unexpected error occurred: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            finally
            {
                IsBusy = false;
                IsVisible = true;
                // InitializeAsync has already set this on success; setting it here also re-arms
                // the handlers after a failure or early return.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Sends the details panel's Edit* values for one graduate through ApiDataUpdateHelper,
        /// keyed by the record's Id. The busy flags of the record itself, not the page, drive the
        /// loader. A student must be chosen in addition to year and level.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(GraduateModel studentResult)
        {
            try
            {
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                _isInitialized = false;

                var selectedLevelId = studentResult.EditLevel?.Id;
                var selectedYearId = studentResult.EditYear?.Id;
                var selectedStudentId = studentResult.EditStudent?.Id;
                // The same lifted-comparison rule as AddData: null, -1 and 0 Ids all fail.
                if (!(selectedLevelId > 0) || !(selectedYearId > 0) || !(selectedStudentId > 0))
                {
                    System.Windows.MessageBox.Show(
                        "All fields are required and must be valid.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var clsId = studentResult.Id;
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    System.Windows.MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    return;
                }

                // Build payload
                var payloadData = new
                {
                    schoolId = schoolId.Value,
                    studentId = studentResult.EditStudent?.Id,
                    year = studentResult.EditYear?.Id,
                    level = studentResult.EditLevel?.Id,
                    date = studentResult.EditDate?.ToString("yyyy-MM-dd"),
                    program = studentResult.EditProgram,
                    honors = studentResult.EditHonors,
                    status = studentResult.EditStatus,
                    remarks = studentResult.EditRemarks
                };


                // The record's own Id goes along as a separate argument and is not part of the
                // payload body.
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                    payloadData,
                    "graduates",
                    apiKey,
                    schoolId.Value,
                    clsId,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Graduate>(result.DataJson);
                    await InitializeAsync();
                    // After the reload, the list filter moves to the updated record's year and
                    // level, looked up from the payload Ids. Each assignment starts a debounced
                    // LoadGraduatesAsync, so the second cancels the first.
                    SelectedYear = SchoolYears?.FirstOrDefault(x => x.Id == payloadData.year);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(x => x.Id == payloadData.level);

                    MessageBox.Show(
                        result.Message
                    ?? "Record saved successfully!",
                        "Success",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );

                }
                else
                {
                    System.Windows.MessageBox.Show(
                        result.Message ?? "Failed to save record.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    $"An unexpected error occurred: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            finally
            {
                // After a reload this reopens the details of the record with the same Id in the
                // current Graduates, which reloads its Edit* fields from the stored values. After a
                // validation or credential failure the same record is found and keeps its edits.
                studentResult.IsBusy = false;
                // Set even on failure, so the record's save button comes back.
                studentResult.IsVisible = true;
                _isInitialized = true;
                // Looks the record up again in whatever Graduates holds once the command finishes.
                var cls = GetClsById(studentResult.Id);
                if (cls != null && !ReferenceEquals(cls, studentResult))
                {
                    _ = ToggleDetails(cls);

                }
            }
        }

        /// <summary>
        /// Archives one graduate through ApiDataArchiveHelper, syncs the response locally and
        /// reloads the page. The list filter then returns to the year and level the archived record
        /// had.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(GraduateModel studentResult)
        {

            try
            {
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                // Cleared so that the reload runs in full and the change handlers stay quiet until
                // it has finished.
                _isInitialized = false;


                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var studentResultId = studentResult.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    System.Windows.MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    return;
                }


                // Besides the record Id, the request names the module and the archive-data route.
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                    new { module = "Graduates" },
                    "archive-data",
                    "graduates",
                    apiKey,
                    schoolId.Value,
                    studentResultId,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Graduate>(result.DataJson);
                    // Reset viewer first
                    SelectedDetail = null;
                    IsDetailsVisible = false;
                    await InitializeAsync();
                    // studentResult is the object from before the reload, so its YearId and
                    // YearLevelId still give the archived record's year and level.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == studentResult.YearId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == studentResult.YearLevelId);

                    MessageBox.Show(
                        result.Message
                    ?? "Record archived successfully!",
                        "Success",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );


                }
                else
                {
                    System.Windows.MessageBox.Show(
                        result.Message ?? "Failed to archive record.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );



                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    $"An unexpected error occurred: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            finally
            {
                studentResult.IsBusy = false;
                studentResult.IsVisible = true;
                // Re-arms the handlers after a failure or early return. A successful reload has
                // already set it.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Reverses an archive through ApiDataRecoveryHelper, with the same sync, reload and
        /// reselect steps as ArchiveData. The details panel is left as it was.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(GraduateModel studentResult)
        {
            try
            {
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                _isInitialized = false;

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var studentResultId = studentResult.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    System.Windows.MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    return;
                }


                // The request names the recover-data route and the module, with the record Id
                // passed separately.
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                    new { module = "Graduates" },
                    "recover-data",
                    "graduates",
                    apiKey,
                    schoolId.Value,
                    studentResultId,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Graduate>(result.DataJson);

                    await InitializeAsync();

                    // The filter returns to the restored record's year and level, taken from the
                    // object passed in before the reload.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == studentResult.YearId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == studentResult.YearLevelId);


                    MessageBox.Show(
                        result.Message
                    ?? "Record unarchived successfully!",
                        "Success",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );


                }
                else
                {
                    System.Windows.MessageBox.Show(
                        result.Message ?? "Failed to unarchive record.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );



                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    $"An unexpected error occurred: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            finally
            {
                studentResult.IsBusy = false;
                studentResult.IsVisible = true;
                // Re-arms the handlers once the command is done.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Permanently deletes one graduate after a Yes/No confirmation, then syncs the response,
        /// reloads the page and returns the filter to the deleted record's year and level.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(GraduateModel studentResult)
        {
            try
            {
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                // The busy state is set before the confirmation dialog, so the record shows its
                // loader while the user decides.
                _isInitialized = false;


                var response = MessageBox.Show("This action will permanently delete the record and any connected data.\n\nIt's safer to archive the record if it's linked to other data.\n\nAre you sure you want to permanently delete this record?", "Warning!",
                                             MessageBoxButton.YesNo, MessageBoxImage.Warning);

                // Any answer other than Yes ends the command here. The finally block then restores
                // the record's buttons.
                if (response != MessageBoxResult.Yes)
                {
                    return;
                }

                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var studentResultId = studentResult.Id;


                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    System.Windows.MessageBox.Show(
                        "API key or School ID is missing.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );
                    return;
                }

                // The request names the delete-data route and the module, with the record Id
                // passed separately.
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                    new { module = "Graduates" },
                    "delete-data",
                    "graduates",
                    apiKey,
                    schoolId.Value,
                    studentResultId,
                    _module
                );

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Graduate>(result.DataJson);

                    await InitializeAsync();

                    // The deleted record's year and level are read from the object passed in,
                    // which outlives the reload.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Id == studentResult.YearId);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.Id == studentResult.YearLevelId);

                    MessageBox.Show(
                        result.Message
                    ?? "Record deleted successfully!",
                        "Success",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                    );


                }
                else
                {
                    System.Windows.MessageBox.Show(
                        result.Message ?? "Failed to delete record.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                    );



                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(
                    $"An unexpected error occurred: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
            finally
            {
                studentResult.IsBusy = false;
                studentResult.IsVisible = true;
                // Re-arms the handlers after any outcome, including a declined confirmation.
                _isInitialized = true;
            }
        }

        // REAL-TIME RESPONSIVE TRIGGERS
        partial void OnSelectedYearLevelChanged(YearLevelModel value)
        {
            // During InitializeAsync and while a command runs, this flag is false, so only
            // user-driven changes reload the list.
            if (_isInitialized)
                _ = LoadGraduatesAsync();
        }

        partial void OnAddYearLevelChanged(YearLevelModel value)
        {
            // Changing the add form's level reloads the candidate list instead of the graduates
            // list.
            if (_isInitialized && !_isInternalUpdate)
                _ = LoadGraduationCandidatesAsync();
        }

        partial void OnAddYearChanged(SchoolYearModel value)
        {
            // Uses the same gating as the add-level handler: both add-form selections feed
            // LoadGraduationCandidatesAsync.
            if (_isInitialized && !_isInternalUpdate)
            {

                _ = LoadGraduationCandidatesAsync();
            }
        }


        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            // Year changes made after a reload, as in UpdateData, pass this check and start a
            // debounced reload.
            if (_isInitialized)
            {
                _ = LoadGraduatesAsync();
            }
        }

        partial void OnSearchTextChanged(string value)
        {
            // Every keystroke calls the filter. The 100 ms debounce lets only the last call in a
            // burst complete.
            if (_isInitialized)
            {
                _ = LoadGraduatesAsync();
            }
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            // Toggling archived records reruns the same filter, with the current year, level and
            // search still applied.
            if (_isInitialized)
            {
                _ = LoadGraduatesAsync();
            }
        }

    }
}
