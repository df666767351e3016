/*
 * Backs a student-results page with three parts: a filtered grid of exam results, an entry form
 * that records results for a whole class, and a detail panel that edits, archives, restores or
 * deletes one result. All pick lists and results are read from AppCache. InitializeAsync builds
 * the pick lists and then loads the grid. After that, each change to a Selected… value reloads the
 * grid, and each change to an Add… value rebuilds the form's exams, classes and student roster.
 * Every loader debounces through its own CancellationTokenSource, and the change hooks start
 * loaders only while _isInitialized is true. Each write goes through an API helper, syncs the
 * returned rows into the local database, and rebuilds the page through InitializeAsync.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class StudentResultsPageModel : ObservableObject
    {
        /// <summary>
        /// Passed as the last argument to every API helper call in the write commands below; it is
        /// a plain public field, so changing it raises no property notification.
        /// </summary>
        public string _module = "Results Module";

        // General visbilities
        [ObservableProperty] private bool isVisible = true;

        // observables properties
        [ObservableProperty] private ObservableCollection<YearLevelModel> yearLevels;
        /// <summary>
        /// Selected… values feed the grid filter in LoadStudentResultsAsync, while Add… values feed
        /// the entry form through LoadExamsAsync and LoadExamStudsAsync. Each [ObservableProperty]
        /// generates a public property whose On…Changed hook runs only when the assigned value
        /// differs from the current one.
        /// </summary>
        [ObservableProperty] private YearLevelModel selectedYearLevel;
        [ObservableProperty] private YearLevelModel addYearLevel;
        /// <summary>
        /// Roster for the entry form, rebuilt by LoadExamStudsAsync with blank course-unit marks.
        /// AddData reads the typed scores back from these same objects, so replacing the collection
        /// discards unsaved entries.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentModel> students;
        /// <summary>
        /// Every cached student, with no placeholder; ToggleDetails looks up a result's student
        /// here by Id.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentModel> allStudents;
        [ObservableProperty] private StudentModel selectedStudent;

        /// <summary>
        /// Shared by both year pickers; index 0 is a "Select" placeholder with Id -1, which the
        /// loaders treat as no filter.
        /// </summary>
        [ObservableProperty] private ObservableCollection<SchoolYearModel> schoolYears;
        [ObservableProperty] private SchoolYearModel addYear;
        [ObservableProperty] private SchoolYearModel selectedYear;

        /// <summary>
        /// Full term list including the placeholder. SchoolTerms (behind SelectedTerm) and
        /// SchoolTermsTwo (behind AddTerm) are filtered copies of it, so narrowing one list never
        /// changes the other.
        /// </summary>
        [ObservableProperty] private ObservableCollection<SchoolTermModel> allSchoolTerms;
        [ObservableProperty] private ObservableCollection<SchoolTermModel> schoolTerms;
        [ObservableProperty] private ObservableCollection<SchoolTermModel> schoolTermsTwo;
        [ObservableProperty] private SchoolTermModel addTerm;
        [ObservableProperty] private SchoolTermModel selectedTerm;

        [ObservableProperty] private ObservableCollection<StudentClassModel> studentClasses;
        [ObservableProperty] private ObservableCollection<StudentClassModel> allStudentClasses;
        /// <summary>
        /// Class records of the student whose result is open in the detail panel; ToggleDetails
        /// fills it.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentClassModel> iClasses;
        [ObservableProperty] private StudentClassModel addStudentClass;
        [ObservableProperty] private StudentClassModel selectedStudentClass;

        [ObservableProperty] private ObservableCollection<StudentGradeModel> studentGrades;

        [ObservableProperty] private ObservableCollection<ExamModel> exams;
        /// <summary>
        /// Exams matching the form's year, term, level and type, rebuilt by LoadExamsAsync; AddExam
        /// is set to its first item.
        /// </summary>
        [ObservableProperty] private ObservableCollection<ExamModel> allExams;
        /// <summary>
        /// Exams offered in the detail panel for the open result's level.
        /// </summary>
        [ObservableProperty] private ObservableCollection<ExamModel> allMyExams;
        [ObservableProperty] private ExamModel addExam;
        [ObservableProperty] private ExamModel selectedExam;

        /// <summary>
        /// Built without a "Select" placeholder, unlike the other pick lists.
        /// </summary>
        [ObservableProperty] private ObservableCollection<ExamTypeModel> examTypes;
        [ObservableProperty] private ExamTypeModel addExamType;
        [ObservableProperty] private ExamTypeModel selectedExamType;

        [ObservableProperty] private ObservableCollection<SubjectModel> subjects;
        [ObservableProperty] private SubjectModel selectedSubject;

        /// <summary>
        /// Grid rows, replaced as a whole by each LoadStudentResultsAsync run.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentResultModel> studentResults;

        [ObservableProperty] private bool isFormVisible;

        // Form visibilities
        [ObservableProperty] private bool isBusy;
        /// <summary>
        /// Loaders set this true and IsScreenBusy false while they filter, then flip both back when
        /// they finish.
        /// </summary>
        [ObservableProperty] private bool isFilterBusy;
        /// <summary>
        /// Gate for every change hook. It is false while InitializeAsync assigns its defaults, so
        /// those assignments start no loaders, and each write command clears it until its finally
        /// block runs. It must be false when InitializeAsync is called, or that call only refreshes
        /// the cache and returns.
        /// </summary>
        private bool _isInitialized;

        [ObservableProperty]
        private string message;

        [ObservableProperty] private string searchText;
        [ObservableProperty] private bool includeArchived;

        [ObservableProperty] private bool isExamVisible;
        [ObservableProperty] private bool isRefreshVisible = true;
        [ObservableProperty] private bool isRefreshBusy;

        /// <summary>
        /// Starts true; loaders set it false while they filter and back to true when they finish.
        /// </summary>
        [ObservableProperty] private bool isScreenBusy = true;
        [ObservableProperty] private StudentResultModel selectedDetail;
        [ObservableProperty] private bool isDetailsVisible;

        // Cancelation tokens
        private CancellationTokenSource _ayrstFilterCts;
        /// <summary>
        /// One token source per loader. Each run cancels the previous run of the same loader before
        /// it starts, so rapid changes collapse into the last one.
        /// </summary>
        private CancellationTokenSource _syrstFilterCts;
        /// <summary>
        /// While true, the Add… hooks for level, term, class and exam type skip their loads;
        /// LoadExamsAsync clears it in its finally block.
        /// </summary>
        private bool _isInternalUpdate;
        private CancellationTokenSource _exFilterCts;
        private CancellationTokenSource _exsFilterCts;
        /// <summary>
        /// Token source used by LoadStudentResultsAsync.
        /// </summary>
        private CancellationTokenSource _attendanceFilterCts;

        // Change handlers
        partial void OnSelectedYearLevelChanged(YearLevelModel value)
        {
            // Hooks start loaders without awaiting them. Each loader swallows its own
            // cancellation, so a load replaced by a later change ends quietly.
            if (_isInitialized) LoadStudentResultsAsync();
        }

        partial void OnAddYearLevelChanged(YearLevelModel value)
        {
            if (_isInitialized && !_isInternalUpdate) LoadExamsAsync();
        }

        partial void OnAddYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                // Both loads start together. LoadAddYearTermsAsync later sets AddTerm to the first
                // term of the new year, which fires OnAddTermChanged and restarts LoadExamsAsync,
                // cancelling the first run if it is still inside its delay.
                LoadExamsAsync();
                LoadAddYearTermsAsync();
            }
        }

        partial void OnSelectedYearChanged(SchoolYearModel value)
        {
            if (_isInitialized)
            {
                // The same pairing applies to the grid. The term reload assigns SelectedTerm,
                // whose hook starts another results load that replaces this one if it is still
                // waiting.
                LoadStudentResultsAsync();
                LoadSelectedYearTermsAsync();
            }
        }

        partial void OnAddTermChanged(SchoolTermModel value)
        {
            if (_isInitialized && !_isInternalUpdate) LoadExamsAsync();
        }

        partial void OnSelectedTermChanged(SchoolTermModel value)
        {
            if (_isInitialized) LoadStudentResultsAsync();
        }

        partial void OnAddStudentClassChanged(StudentClassModel value)
        {
            if (!_isInitialized || _isInternalUpdate) return;
            // A new class rebuilds the roster, which discards any scores typed for the previous
            // class.
            LoadExamStudsAsync();
        }

        partial void OnAddExamTypeChanged(ExamTypeModel value)
        {
            if (_isInitialized && !_isInternalUpdate) LoadExamsAsync();
        }

        partial void OnSelectedExamTypeChanged(ExamTypeModel value)
        {
            if (_isInitialized) LoadStudentResultsAsync();
        }

        partial void OnSelectedSubjectChanged(SubjectModel value)
        {
            if (_isInitialized) LoadStudentResultsAsync();
        }

        partial void OnSearchTextChanged(string value)
        {
            // Every keystroke restarts the 100 ms debounce in LoadStudentResultsAsync, so typing
            // "ann" quickly filters the grid once.
            if (_isInitialized) LoadStudentResultsAsync();
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            // Re-runs the grid load; archived results (IsArchived "yes" in any case) are kept only
            // while this is true.
            if (_isInitialized) LoadStudentResultsAsync();
        }


        [RelayCommand]
        public async Task Refresh()
        {
            AppCache.IsInitialized = false;
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            // Cleared so that InitializeAsync does not return early and the reassignments it makes
            // start no loaders.
            _isInitialized = false;

            // Step 1: Initialize local data
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            // Step 2: Initialize all the values
            await InitializeAsync();

            // Restored only after the awaited reload completes, so the refresh button stays hidden
            // while InitializeAsync runs.
            IsRefreshVisible = true;
            IsRefreshBusy = false;
            AppCache.IsInitialized = true;
        }

        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        public async Task InitializeAsync()
        {
            // Delay data retrieval
            AppCache.IsInitialized = false;
            // The cache refresh runs on every call, before the _isInitialized check.
            await CacheInitializer.InitializeAsync();
            // Fixed 1.5 s wait before AppCache is read; every caller, including the write
            // commands, waits through it.
            await Task.Delay(1500);

            // An already-initialized page stops here, after the cache refresh, and keeps its
            // current lists and selections.
            if (_isInitialized) return;

            var tempYearLevels = AppCache.YearLevels.Select(e => new YearLevelModel(e)).ToList();
            // Each pick list gets a "Select" entry with Id -1 at index 0; the loaders treat that
            // Id, or the name "Select", as no filter.
            var tempYL = new YearLevelModel(new YearLevel { Id = -1, LevelName = "Select" });
            tempYearLevels.Insert(0, tempYL);

            YearLevels = new ObservableCollection<YearLevelModel>(tempYearLevels);
            // The grid starts on the first real level, while the form starts on the placeholder,
            // so the form's exam and class lists are not narrowed by level.
            SelectedYearLevel = YearLevels.FirstOrDefault(x => x.Id != -1);
            AddYearLevel = tempYL;

            var tempSchoolYears = AppCache.Years.Select(e => new SchoolYearModel(e)).ToList();
            var tempYearMdel = new SchoolYearModel(new SchoolYear { Id = -1, YearName = "Select" });
            tempSchoolYears.Insert(0, tempYearMdel);

            SchoolYears = new ObservableCollection<SchoolYearModel>(tempSchoolYears);

            // Prefers the year whose IsCurrent is "Yes" in any case, and otherwise takes the first
            // real year; the grid and the form share this same instance.
            var year = SchoolYears.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase)) ?? SchoolYears.FirstOrDefault(x => x.Id != -1);
            SelectedYear = year;
            AddYear = year;

            // Terms
            var tempSchoolTerms = AppCache.Terms.Select(e => new SchoolTermModel(e)).ToList();
            var tempTermModel = new SchoolTermModel(new SchoolTerm { Id = -1, Summary = "Select" });
            tempSchoolTerms.Insert(0, tempTermModel);

            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(tempSchoolTerms);

            // Separate copies, so LoadSelectedYearTermsAsync and LoadAddYearTermsAsync can each
            // replace their own list.
            SchoolTerms = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);
            SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(AllSchoolTerms);

            // Uses the same current-or-first rule as years. For example, with terms 1 and 2 where
            // only term 2 is current, both pickers get term 2.
            var trm = SchoolTerms.FirstOrDefault(y => string.Equals(y.IsCurrent, "Yes", StringComparison.OrdinalIgnoreCase)) ?? SchoolTerms.FirstOrDefault(x => x.Id != -1);
            SelectedTerm = trm;
            AddTerm = trm;

            // Exam Types
            var tempExamTypes = AppCache.ExamTypes.Select(e => new ExamTypeModel(e)).ToList();
            ExamTypes = new ObservableCollection<ExamTypeModel>(tempExamTypes);

            SelectedExamType = ExamTypes.FirstOrDefault(x => x.Id != -1);
            // With no placeholder, this is the first cached type. FirstOrDefault gives null when
            // the cache holds none, and LoadExamsAsync treats null as no type filter.
            AddExamType = ExamTypes.FirstOrDefault();

            // Exams
            var tempExams = AppCache.Exams.Select(e => new ExamModel(e)).ToList();
            var tempExamModel = new ExamModel(new Exam { Id = -1, SummaryDetails = "Select" });
            tempExams.Insert(0, tempExamModel);

            Exams = new ObservableCollection<ExamModel>(tempExams);
            SelectedExam = Exams.FirstOrDefault(x => x.Id != -1);

            // Class
            var tempStudentClasses = AppCache.StudentClasses.Select(e => new StudentClassModel(e)).ToList();
            var tempClassModel = new StudentClassModel(new StudentClass { Id = -1, ClassName = "Select" });
            tempStudentClasses.Insert(0, tempClassModel);

            StudentClasses = new ObservableCollection<StudentClassModel>(tempStudentClasses);
            SelectedStudentClass = StudentClasses.FirstOrDefault(x => x.Id != -1);

            // Subjetcs
            var tempSubjects = AppCache.Subjects.Select(e => new SubjectModel(e)).ToList();
            var tempSubjectModel = new SubjectModel(new Subject { Id = -1, Name = "Select" });
            tempSubjects.Insert(0, tempSubjectModel);

            Subjects = new ObservableCollection<SubjectModel>(tempSubjects);
            SelectedSubject = Subjects.FirstOrDefault(x => x.Id != -1);

            // Student
            var tmStudents = AppCache.Students;
            // Copied without a placeholder; ToggleDetails reads it to resolve a result's student.
            AllStudents = new ObservableCollection<StudentModel>(tmStudents.Select(s => new StudentModel(s)));

            // Load
            _isInitialized = true;
            // Awaited, so InitializeAsync returns after the results grid is filled. This is the
            // single results load for all the selections made above.
            await LoadStudentResultsAsync();
        }

        private async Task LoadAddYearTermsAsync()
        {
            // Debounce: cancelling the previous source makes its pending Task.Delay throw
            // OperationCanceledException, which is caught below. For example, with years picked at
            // 0 ms and 200 ms, the first run is cancelled at 200 ms and only the second filters,
            // at about 500 ms.
            _ayrstFilterCts?.Cancel();
            _ayrstFilterCts = new CancellationTokenSource();
            var token = _ayrstFilterCts.Token;

            try
            {
                await Task.Delay(300, token);
                IsFilterBusy = true;
                // The busy flags are set only after the delay, so a run cancelled during its delay
                // never touches them.
                IsScreenBusy = false;
                var selectedYearId = AddYear?.Id;
                var list = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                // A null or -1 year keeps every term, the placeholder included; a real year keeps
                // only terms with that YearId. For example, year Id 4 keeps the terms whose YearId
                // is 4.
                var filteredList = list.Where(b => selectedYearId.HasValue && selectedYearId != -1 ? b.YearId == selectedYearId : true).ToList();

                token.ThrowIfCancellationRequested();

                SchoolTermsTwo = new ObservableCollection<SchoolTermModel>(filteredList);
                // Takes the first filtered term, or null if there is none. The assignment fires
                // OnAddTermChanged, which restarts LoadExamsAsync for the new term.
                AddTerm = SchoolTermsTwo.FirstOrDefault();
                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException) { }
        }

        private async Task LoadSelectedYearTermsAsync()
        {
            _syrstFilterCts?.Cancel();
            _syrstFilterCts = new CancellationTokenSource();
            var token = _syrstFilterCts.Token;

            try
            {
                // Uses the same 300 ms debounce as LoadAddYearTermsAsync, without the busy flags.
                await Task.Delay(300, token);
                var selectedYearId = SelectedYear?.Id;
                var list = AllSchoolTerms ?? Enumerable.Empty<SchoolTermModel>();

                token.ThrowIfCancellationRequested();

                var filteredList = list.Where(b => selectedYearId.HasValue && selectedYearId != -1 ? b.YearId == selectedYearId : true).ToList();

                token.ThrowIfCancellationRequested();

                SchoolTerms = new ObservableCollection<SchoolTermModel>(filteredList);
                // Assigning the term fires OnSelectedTermChanged, which reloads the grid for the
                // first term of the chosen year.
                SelectedTerm = SchoolTerms.FirstOrDefault();
            }
            catch (OperationCanceledException) { }
        }

        private async Task LoadExamsAsync()
        {
            _exFilterCts?.Cancel();
            _exFilterCts = new CancellationTokenSource();
            var token = _exFilterCts.Token;

            try
            {
                // After this delay, the check below is the only cancellation point; a run that
                // passes it writes its lists even if a cancel arrives later.
                await Task.Delay(300, token);
                IsFilterBusy = true;
                IsScreenBusy = false;
                // A null selection, the name "Select" or the Id -1 turns off its part of the exam
                // filter.
                var selectedYearName = AddYear?.Name;
                var selectedTermId = AddTerm?.Id;
                var selectedTypeId = AddExamType?.Id;
                var selectedLevelName = AddYearLevel?.LevelName;

                // Reads the cached entities directly; models are created only for the exams that
                // pass the filter.
                var tExams = AppCache.Exams;

                token.ThrowIfCancellationRequested();

                // Year is matched by name and term by Id. Level must equal one of the
                // comma-separated RelatedGrades entries, ignoring case: level "Grade 8" matches
                // RelatedGrades "Grade 7, Grade 8", and "Grade 1" does not match "Grade 10".
                // An exam with null RelatedGrades never matches a non-empty level.
                var tempList = tExams.Where(exam =>
                    (string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || exam.YearName == selectedYearName) &&
                    (!selectedTermId.HasValue || selectedTermId == -1 || exam.AcademicTermId == selectedTermId) &&
                    (string.IsNullOrEmpty(selectedLevelName) || selectedLevelName == "Select" || (exam.RelatedGrades?.Split(',', StringSplitOptions.TrimEntries).Contains(selectedLevelName.Trim(), StringComparer.OrdinalIgnoreCase) ?? false)) &&
                    (!selectedTypeId.HasValue || selectedTypeId == -1 || exam.TaskTypeId == selectedTypeId)
                ).Select(e => new ExamModel(e)).ToList();

                AllExams = new ObservableCollection<ExamModel>(tempList);
                // The first matching exam becomes the form's exam, or null when none match;
                // AddData rejects null.
                AddExam = AllExams.FirstOrDefault();

                // Hides the exam part of the form when the filters leave no exam.
                IsExamVisible = AllExams.Any();

                // The class list comes from AppDataHelper here, while LoadExamStudsAsync reads
                // AppCache.StudentClasses.
                var all = await AppDataHelper.GetAllStudentClassesAsync();

                var fisl = all
                    .Where(cls =>
                    {
                        // The level match here is exact and case-sensitive, unlike the
                        // RelatedGrades match for exams. Dropped or archived records ("yes" in any
                        // case) are left out, and null flags count as active.
                        return (string.IsNullOrEmpty(selectedLevelName) || selectedLevelName == "Select" || cls.ClassGrade == selectedLevelName) && cls.IsDropped?.ToLower() != "yes" && cls.IsArchived?.ToLower() != "yes";
                    })
                    .Select(cls => new StudentClassModel(cls))
                    .ToList();

                // Class records carry a StudentId, so one class appears once per student; grouping
                // by name and grade keeps the first record of each. For example, three "Grade 8"
                // records for class "8A" become one entry, carrying the first record's ClassId and
                // SubjectId.
                var distinct = fisl
                    .GroupBy(c => new { c.ClassName, c.ClassGrade})
                    .Select(g => g.First())
                    .ToList();

                AllStudentClasses = new ObservableCollection<StudentClassModel>(distinct);
                // Assigning the first class fires OnAddStudentClassChanged, which rebuilds the
                // student roster.
                AddStudentClass = AllStudentClasses.FirstOrDefault();

                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Runs on success, cancellation or error, so this method never leaves the Add…
                // hooks suppressed.
                _isInternalUpdate = false;
            }
        }

        private async Task LoadExamStudsAsync()
        {
            _exsFilterCts?.Cancel();
            _exsFilterCts = new CancellationTokenSource();
            var token = _exsFilterCts.Token;

            try
            {
                // Same 300 ms debounce; once the delay passes there is no further cancellation
                // check, so the run finishes.
                await Task.Delay(300, token);
                IsFilterBusy = true;
                IsScreenBusy = false;
                // Matching uses ClassId and SubjectId from the grouped class entry, not its record
                // Id, so every student record of that class is found.
                var selectedClassId = AddStudentClass?.ClassId;
                var selectedSubjectId = AddStudentClass?.SubjectId;
                var selectedLevelName = AddYearLevel?.LevelName;

                // Collects every non-dropped, non-archived student-class record with the same
                // ClassId; their StudentIds decide who is listed.
                var matchingClasses = AppCache.StudentClasses
                    .Where(cls => cls.IsDropped?.ToLower() != "yes" && cls.IsArchived?.ToLower() != "yes")
                    .Select(cls => new StudentClassModel(cls))
                    .Where(cls => cls.ClassId == selectedClassId).ToList();
                // Course units of the class's subject; each becomes one mark row per student.
                var matchingCourseUnits = AppCache.CourseUnits.Where(cls => cls.SubjectId == selectedSubjectId).ToList();

                // Get distinct student IDs from matching student-class records
                var matchingStudentIds = matchingClasses
                    .Where(c => c.StudentId.HasValue)
                    .Select(c => c.StudentId.Value)
                    .ToHashSet();

                // Filter and populate students who match this student-class
                var matchingStudents = AppCache.Students
                .Where(student => student.Status == "Active" && (string.IsNullOrEmpty(selectedLevelName) || selectedLevelName == "Select" || student.CurrentGrade == selectedLevelName))
                .Select(student => new StudentModel(student))
                .Where(student => matchingStudentIds.Contains(student.Id))
                .ToList();

                // Only students with Status exactly "Active" are kept, and when a level is chosen
                // their CurrentGrade must equal it. Each kept student gets one blank mark row per
                // course unit; for example, 3 students and 2 course units give 6 rows, all with
                // Score null until typed.
                foreach (var student in matchingStudents)
                {
                    student.CourseUnitMarks = new ObservableCollection<StudentCourseUnitMarkModel>(
                        matchingCourseUnits.Select(cu => new StudentCourseUnitMarkModel
                        {
                            CourseUnit = new CourseUnitModel(cu), // ✅ full CourseUnitModel
                            CourseUnitId = cu.Id,
                            StudentId = student.Id,
                            Name = cu.Name,
                            Score = null
                        })
                    );
                    
                }

                // Replaces the roster; the previous objects and any scores typed on them are
                // dropped.
                Students = new ObservableCollection<StudentModel>(matchingStudents);
                IsFilterBusy = false;
                IsScreenBusy = true;
            }
            catch (OperationCanceledException) { }
        }

        private async Task LoadStudentResultsAsync()
        {
            _attendanceFilterCts?.Cancel();
            _attendanceFilterCts = new CancellationTokenSource();
            var token = _attendanceFilterCts.Token;

            try
            {
                // A shorter 100 ms debounce than the form loaders, since search typing also lands
                // here.
                await Task.Delay(100, token);
                IsScreenBusy = false;
                IsFilterBusy = true;

                // Each filter value is read once before filtering; a placeholder, a null or an
                // empty string turns off its filter.
                var selectedYearName = SelectedYear?.Name;
                var selectedTermNum = SelectedTerm?.TermNumber;
                var selectedLevelName = SelectedYearLevel?.LevelName;
                var selectedExamTypeName = SelectedExamType?.Name;
                var selectedSubjectName = SelectedSubject?.Name;
                // The search text is trimmed and lowered once. For example, " Ann " becomes "ann",
                // which matches "Joanne Smith" as a substring.
                var searchTextChar = SearchText?.Trim().ToLower();

                var studentResultsSrc = AppCache.StudentResults;

                // In the filter below, the term is compared by TermNumber, and a null, zero or
                // negative number turns that filter off. Year, level, exam type and subject
                // compare names ignoring case, and a result with null StudentNames never matches a
                // search.
                token.ThrowIfCancellationRequested();

                // Step 1: Apply filters
                var filtered = studentResultsSrc.Where(b =>
                    (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrEmpty(selectedYearName) || selectedYearName == "Select" || string.Equals(b.TaskYear, selectedYearName, StringComparison.OrdinalIgnoreCase)) &&
                    ((selectedTermNum ?? 0) <= 0 || b.TaskTerm == selectedTermNum) &&
                    (string.IsNullOrEmpty(selectedLevelName) || selectedLevelName == "Select" || string.Equals(b.TaskYearLevel, selectedLevelName, StringComparison.OrdinalIgnoreCase)) &&
                    (string.IsNullOrEmpty(selectedExamTypeName) || selectedExamTypeName == "Select" || string.Equals(b.TaskName, selectedExamTypeName, StringComparison.OrdinalIgnoreCase)) &&
                    (string.IsNullOrEmpty(selectedSubjectName) || selectedSubjectName == "Select" || string.Equals(b.TaskSubject, selectedSubjectName, StringComparison.OrdinalIgnoreCase)) &&
                    (string.IsNullOrWhiteSpace(searchTextChar) || (b.StudentNames?.ToLower().Contains(searchTextChar) ?? false))
                ).ToList();

                // A cancel that arrives during filtering stops the run here, before the grid is
                // replaced.
                token.ThrowIfCancellationRequested();

                // Step 2: Create observable collection
                StudentResults = new ObservableCollection<StudentResultModel>(
                    filtered.Select(a => new StudentResultModel(a))
                );

                // Step 3: Preload unit marks into a dictionary grouped by StudentResultId
                var unitMarks = AppCache.UnitMarks
                    .Select(x => new UnitMarkModel(x))
                    .Where(x => !string.Equals(x.IsArchived, "yes", StringComparison.OrdinalIgnoreCase))
                    .GroupBy(x => x.RelatedStudentExamId!.Value)
                    .ToDictionary(g => g.Key, g => g.ToList());

                // Marks are attached by result Id, and archived marks were dropped before
                // grouping. The grouping needs RelatedStudentExamId set on every non-archived
                // mark, since .Value throws on null.
                foreach (var a in StudentResults)
                {
                    if (unitMarks.TryGetValue(a.Id, out var marks))
                    {
                        a.UnitMarks = new ObservableCollection<UnitMarkModel>(marks);
                    }
                    else
                    {
                        // A result without marks gets an empty collection, so UnitMarks is not
                        // null after a completed load.
                        a.UnitMarks = new ObservableCollection<UnitMarkModel>();
                    }
                }
                // The busy flags are restored only when the run completes; a cancelled run returns
                // through the catch without touching them.
                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException) { }
        }

        // Show details
        [RelayCommand]
        private async Task ToggleDetails(StudentResultModel ex)
        {

            // Nothing is opened before the first load has filled the grid.
            if (StudentResults == null) return;

            SelectedDetail = ex;

            // Null when the student is not in AllStudents.
            ex.EditStudent = AllStudents?.FirstOrDefault(stu => stu.Id == ex.StudentId);

            // Includes dropped and archived records, so a result tied to an old class can still
            // find it.
            var classes = AppCache.StudentClasses
                .Where(sc => sc.StudentId.HasValue && sc.StudentId.Value == ex.StudentId)
                .Select(sc => new StudentClassModel(sc))
                .ToList();

            IClasses = new ObservableCollection<StudentClassModel>(classes);
            var classId = ex.StudentClassId;
            // Matched on the record Id stored in StudentClassId; null if the student no longer has
            // that record.
            ex.EditStudentClass = IClasses.FirstOrDefault(cls => cls.Id == classId);

            var gradeLvl = ex.TaskYearLevel;
            // Exams are offered when one of the comma-separated RelatedGrades entries equals the
            // result's level, case-insensitively, and the exam is not archived. A null level
            // matches any exam with non-empty RelatedGrades.
            var filteredExams = AppCache.Exams
                .Where(exam => !string.IsNullOrEmpty(exam.RelatedGrades)
                    && (string.IsNullOrEmpty(gradeLvl) || exam.RelatedGrades.Split(',', StringSplitOptions.TrimEntries).Contains(gradeLvl, StringComparer.OrdinalIgnoreCase))
                    && exam.IsArchived?.ToLower() != "yes")
                .Select(exam => new ExamModel(exam))
                .ToList();

            // EditExam below stays null when the result's exam is archived or no longer lists the
            // result's level.
            AllMyExams = new ObservableCollection<ExamModel>(filteredExams);
            var examId = ex.TaskId;
            ex.EditExam = AllMyExams.FirstOrDefault(ap => ap.Id == examId);
            // The Edit fields start as copies, so the panel edits them while the shown values stay
            // unchanged until a save reloads the grid.
            ex.EditScore = ex.Score;
            ex.EditGrade = ex.Grade;
            ex.EditBehavior = ex.Behavior;
            ex.EditPerformance = ex.Performance;
            ex.EditEffort = ex.Effort;

            // ✅ Initialize EditUnitMarks from existing saved marks
            var existingMarks = AppCache.UnitMarks
                                .Where(x => x.RelatedStudentExamId == ex.Id
                                         && !string.Equals(x.IsArchived, "yes", StringComparison.OrdinalIgnoreCase))
                                .Select(x => new UnitMarkModel(x))
                                .ToList();

            foreach (var item in existingMarks)
            {
                // EditRelatedExam is the cached result entity and EditRelatedCourseUnit the cached
                // course unit; each is null when no item has that Id.
                item.EditRelatedExam = AppCache.StudentResults.FirstOrDefault(e => e.Id == item.RelatedStudentExamId);
                item.EditRelatedCourseUnit = AppCache.CourseUnits.FirstOrDefault(c => c.Id == item.RelatedCourseUnitId);
                item.EditScore = item.Score;
            }

            // UpdateData sends only these marks, so this list is the whole set of unit marks saved
            // from the panel.
            ex.EditUnitMarks = new ObservableCollection<UnitMarkModel>(existingMarks);
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            // SelectedDetail is cleared as well, so the next ToggleDetails starts fresh.
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        // Getters
        private StudentResultModel GetClsById(int exId)
        {
            // Returns the current grid instance with that Id, or null when the grid is empty or no
            // longer contains it.
            if (StudentResults == null) return null;
            return StudentResults.FirstOrDefault(b => b.Id == exId);
        }

        private async Task FilterStudentClassesAsync(StudentModel student)
        {
            // Same lookup as in ToggleDetails, for any student; it replaces IClasses with every
            // class record of that student.
            var studentClasses = AppCache.StudentClasses
                .Where(sc => sc.StudentId.HasValue && sc.StudentId.Value == student.Id)
                .Select(sc => new StudentClassModel(sc))
                .ToList();

            IClasses = new ObservableCollection<StudentClassModel>(studentClasses);
        }

        // PAGEMODEL: CRUD OPERATIONS

        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                // Hides the form and marks it busy; _isInitialized is cleared so that
                // InitializeAsync rebuilds after a save and its reassignments start no loaders.
                IsVisible = false;
                IsBusy = true;
                _isInitialized = false;

                // A lifted comparison: a null item or the placeholder (Id -1) fails. For example,
                // with AddExam null, null > 0 is false, so the negated check rejects it.
                if (!(AddExam?.Id > 0) || !(AddStudentClass?.Id > 0))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Credentials are read only after the local validation passes.
                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // ✅ Collect unit marks from each student
                var studentExam = Students?.Where(s =>
                    s.CourseUnitMarks != null &&
                    s.CourseUnitMarks.Any(m => m.Score.HasValue && m.Score.Value >= 0 && m.Score.Value <= 100) &&
                    s.Score.HasValue && !string.IsNullOrWhiteSpace(s.Grading) &&
                    s.Score.Value >= 0 && s.Score.Value <= 100)
                    .Select(s => new
                    {
                        StudentId = s.Id,
                        Score = s.Score!.Value,
                        Grading = s.Grading!,
                        Performance = s.Performance!,
                        Effort = s.Effort!,
                        Behavior = s.Behavior!,
                        CourseUnitMarks = s.CourseUnitMarks
                            .Where(m => m.Score.HasValue && m.Score.Value >= 0 && m.Score.Value <= 100)
                            .Select(m => new
                            {
                                CourseUnitId = m.CourseUnitId!,
                                Score = m.Score!
                            })
                            .ToList() // ✅ nested unit marks list
                    })
                    .ToList();

                // studentExam keeps only students with Score and Grading set, Score from 0 to 100,
                // and at least one unit mark from 0 to 100; all others are left out without a
                // message. For example, Score 80 with grade "B" and every mark blank is skipped,
                // and Score 105 is skipped. Kept students send only their in-range marks.
                if (studentExam == null || !studentExam.Any())
                {
                    MessageBox.Show("Please enter valid numeric scores (0–100) and grading for at least one student.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Build request payload
                var payload = new { SchoolId = schoolId.Value, ExamId = AddExam.Id, YearLevelId = AddYearLevel?.Id, StudentClassName = AddStudentClass?.ClassName, StudentExam = studentExam };

                // Make API Request
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(payload, "student-exams", apiKey, schoolId.Value, _module);

                // Both a success flag and returned data are required; a success without data goes
                // to the error branch.
                if (result.Success && result.DataJson != null)
                {
                    // The returned student-exam rows are synced into the local database before
                    // anything is re-read.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentExam>(result.DataJson);

                    // The unit-mark table is reloaded too, so the next grid load groups marks from
                    // the reloaded table.
                    await RefetchData.ReloadTableAsync<UnitMark>("unitmarks");

                    // Rebuilds lists and selections from the refreshed cache. The filters return
                    // to InitializeAsync's defaults here, because this command does not restore
                    // them afterwards.
                    await InitializeAsync();

                    IsFormVisible = false;

                    MessageBox.Show(result.Message ?? "Record saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to save record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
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
                // Also runs after the validation returns above, so the hooks resume in every case.
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task UpdateData(StudentResultModel studentResult)
        {
            try
            {
                // Busy state is shown on the row itself rather than on the page.
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                _isInitialized = false;

                // A score of 0 or less is rejected; for example, EditScore 0 shows the validation
                // message.
                if (!(studentResult.EditStudentClass?.Id > 0) ||
                        !(studentResult.EditStudent?.Id > 0) ||
                        string.IsNullOrWhiteSpace(studentResult.EditGrade) ||
                        studentResult.EditScore <= 0)
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // Id of the result being updated; it is passed to the update helper as the record
                // Id.
                int examStudId = studentResult.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Ensure there’s at least one valid unit mark
                var courseUnitMarks = studentResult.EditUnitMarks?.Where(x => x.RelatedStudentExamId == studentResult.Id)
                    .Select(x => new
                    {
                        Id = x.Id,
                        RelatedStudentExamId = x.RelatedStudentExamId,
                        RelatedCourseUnitId = x.RelatedCourseUnitId,
                        Score = x.EditScore
                    })
                    .ToList();
                // The list holds only the opened marks tied to this result, so a result with no
                // saved unit marks cannot be saved here.
                if (courseUnitMarks == null || !courseUnitMarks.Any())
                {
                    MessageBox.Show("Please enter at least one course unit mark before saving.", "Missing Unit Marks", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Build request payload
                var payload = new
                {
                    SchoolId = schoolId.Value,
                    StudentId = studentResult.EditStudent?.Id,
                    ExamId = studentResult.EditExam?.Id,
                    ClassId = studentResult.EditStudentClass?.Id,
                    Score = studentResult.EditScore,
                    Grading = studentResult.EditGrade,
                    Performance = studentResult.EditPerformance,
                    Effort = studentResult.EditEffort,
                    Behavior = studentResult.EditBehavior,
                    UnitMarks = courseUnitMarks
                };

                // Make API Request
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(payload, "student-exams", apiKey, schoolId.Value, examStudId, _module);

                // Same sync order as AddData: student-exam rows first, then the unit-mark table,
                // then the rebuild.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentExam>(result.DataJson);

                    await RefetchData.ReloadTableAsync<UnitMark>("unitmarks");

                    await InitializeAsync();

                    // After the rebuild, the filters are pointed back at this result's year, term,
                    // level, subject and exam type, matched by name or term number. A value with
                    // no match becomes null, which the loaders treat as no filter. Each changed
                    // assignment fires its hook, and the debounced loads settle on the last one.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Name == studentResult.Year);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.TermNumber == studentResult.TermNumber);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.LevelName == studentResult.TaskYearLevel);
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Name == studentResult.TaskSubject);
                    SelectedExamType = ExamTypes?.FirstOrDefault(e => e.Name == studentResult.TaskName);

                    MessageBox.Show(result.Message ?? "Record saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to save record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // These reset the instance that was passed in, which the rebuild may have replaced
                // in the grid.
                studentResult.IsBusy = false;
                studentResult.IsVisible = true;
                _isInitialized = true;

                // InitializeAsync may have replaced the model, so the current instance is looked up
                // by Id. ToggleDetails copies the saved values back into the Edit fields of a new
                // instance only, so validation failures keep the edits. It is not awaited.
                var newEx = GetClsById(studentResult.Id);

                if(newEx != null && !ReferenceEquals(newEx, studentResult)) ToggleDetails(newEx);
            }
        }

        [RelayCommand]
        public async Task ArchiveData(StudentResultModel studentResult)
        {
            try
            {
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                // Same sequence as UpdateData: the row is marked busy, the hooks are paused, the
                // credentials are checked, and then the API is called.
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int examStudId = studentResult.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var payload = new { TableName = "StudentExam" }; ;

                // Make API Request
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(payload, "archive-data", "student-exams", apiKey, schoolId.Value, examStudId, _module);

                // As in the other write commands, both success and returned data are needed before
                // the local sync.
                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentExam>(result.DataJson);

                    // The detail panel is closed before the rebuild, because the open result is
                    // now archived and drops out of the grid unless IncludeArchived is on.
                    SelectedDetail = null;
                    IsDetailsVisible = false;

                    // The unit-mark table is not reloaded here, so the marks grouped by the next
                    // load come from the cache as it was.
                    await InitializeAsync();

                    // Restores the archived record's filters, matched the same way as in
                    // UpdateData.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Name == studentResult.Year);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.TermNumber == studentResult.TermNumber);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.LevelName == studentResult.TaskYearLevel);
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Name == studentResult.TaskSubject);
                    SelectedExamType = ExamTypes?.FirstOrDefault(e => e.Name == studentResult.TaskName);

                    MessageBox.Show(result.Message ?? "Record archived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to archive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentResult.IsBusy = false;
                studentResult.IsVisible = true;
                _isInitialized = true;
            }
        }


        [RelayCommand]
        public async Task UnarchiveData(StudentResultModel studentResult)
        {
            try
            {
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                _isInitialized = false;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                // skoolId holds the result's Id, which identifies the record to recover.
                int skoolId = studentResult.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var payload = new { TableName = "StudentExam" }; ;

                // Make API Request
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(payload, "recover-data", "student-exams", apiKey, schoolId.Value, skoolId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentExam>(result.DataJson);

                    // The rebuild reads the recovered row from the synced cache; it appears in the
                    // grid once its filters are restored below.
                    await InitializeAsync();

                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Name == studentResult.Year);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.TermNumber == studentResult.TermNumber);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.LevelName == studentResult.TaskYearLevel);
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Name == studentResult.TaskSubject);
                    SelectedExamType = ExamTypes?.FirstOrDefault(e => e.Name == studentResult.TaskName);

                    MessageBox.Show(result.Message ?? "Record unarchived successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to unarchive record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentResult.IsBusy = false;
                studentResult.IsVisible = true;
                _isInitialized = true;
            }
        }

        [RelayCommand]
        public async Task DeleteData(StudentResultModel studentResult)
        {
            try
            {
                // The row is marked busy before the prompt; answering No returns through the
                // finally block, which restores it.
                studentResult.IsVisible = false;
                studentResult.IsBusy = true;
                _isInitialized = false;

                var messageBoxResult = MessageBox.Show(
                    "This action will permanently delete the record and any connected data.\n\nIt's safer to archive the record if it's linked to other data.\n\nAre you sure you want to permanently delete this record?",
                    "Warning!",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning
                );
                // Any answer other than Yes, including closing the box, cancels the delete.
                if (messageBoxResult != MessageBoxResult.Yes) return;

                string apiKey = await UserDataHelper.GetApiKeyAsync();
                int? schoolId = await UserDataHelper.GetSchoolIdAsync();
                int examStudId = studentResult.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var payload = new { TableName = "StudentExam" }; ;

                // Make API Request
                var result = await ApiDataDeletionHelper.DeleteAndSyncAsync(payload, "delete-data", "student-exams", apiKey, schoolId.Value, examStudId, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<StudentExam>(result.DataJson);

                    // Reloaded so that the next grid load groups marks from the refreshed table.
                    await RefetchData.ReloadTableAsync<UnitMark>("unitmarks");

                    await InitializeAsync();

                    // Restores the deleted record's filters, so the grid shows its former
                    // neighbours.
                    SelectedYear = SchoolYears?.FirstOrDefault(e => e.Name == studentResult.Year);
                    SelectedTerm = SchoolTerms?.FirstOrDefault(e => e.TermNumber == studentResult.TermNumber);
                    SelectedYearLevel = YearLevels?.FirstOrDefault(e => e.LevelName == studentResult.TaskYearLevel);
                    SelectedSubject = Subjects?.FirstOrDefault(e => e.Name == studentResult.TaskSubject);
                    SelectedExamType = ExamTypes?.FirstOrDefault(e => e.Name == studentResult.TaskName);

                    MessageBox.Show(result.Message ?? "Record deleted successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(result.Message ?? "Failed to delete record.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                studentResult.IsBusy = false;
                studentResult.IsVisible = true;
                _isInitialized = true;
            }
        }
    }
}
