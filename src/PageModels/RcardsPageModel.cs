/*
 * Builds a printable student report card, as a WPF view model, from collections held in AppCache.
 * InitializeAsync reloads the cache and fills the year level, school year, term and exam type
 * lists, picking the first item of each. It also copies the first school's details and reads the
 * current and previous year and term ids. Then it loads the selected level's active students and
 * starts LoadStudentResultsAsync. Once _isInitialized is set, changing a filter reruns that load,
 * and the shared _resFilterCts lets a newer run supersede an older one. Each load rebuilds
 * Students with the selected student's results, unit marks, totals, grade, GPA, class position and
 * performance and attendance trends. ExportStudentReportCard renders a passed element to a
 * one-page PDF.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Utilities;

namespace SchoolUI.PageModels
{
    public partial class RcardsPageModel : ObservableObject
    {
        #region Screen Toggle Properties
        [ObservableProperty] private bool isVisible = true;
        /// <summary>
        /// Starts true so the screen shows as busy until the first results load reaches its finally
        /// block, which clears it.
        /// </summary>
        [ObservableProperty] private bool isScreenBusy = true;
        [ObservableProperty] private bool isRefreshVisible = true;
        [ObservableProperty] private bool isRefreshBusy;
        /// <summary>
        /// Kept in step with IncludePosition by OnIncludePositionChanged; Collapsed matches the
        /// initial false of includePosition.
        /// </summary>
        [ObservableProperty] private Visibility positionVisibility = Visibility.Collapsed;
        [ObservableProperty] private bool includePosition;
        #endregion

        #region Filter Properties
        [ObservableProperty] private ObservableCollection<YearLevelModel>? yearLevels;
        [ObservableProperty] private YearLevelModel? selectedYearLevel;
        /// <summary>
        /// Holds the report-card models built by LoadStudentResultsAsync; it is cleared at the
        /// start of every load, so a load that finds nothing leaves it empty.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentModel>? students;
        /// <summary>
        /// The pick list of students for the selected year level, rebuilt by LoadStudentsAsync each
        /// time the level changes.
        /// </summary>
        [ObservableProperty] private ObservableCollection<StudentModel>? studentsList;
        [ObservableProperty] private StudentModel? selectedStudent;
        [ObservableProperty] private ObservableCollection<SchoolYearModel>? schoolYears;
        [ObservableProperty] private SchoolYearModel? selectedYear;
        [ObservableProperty] private ObservableCollection<SchoolTermModel>? schoolTerms;
        [ObservableProperty] private SchoolTermModel? selectedTerm;
        [ObservableProperty] private ObservableCollection<ExamModel>? exams;
        [ObservableProperty] private ObservableCollection<ExamModel>? allExams;
        [ObservableProperty] private ObservableCollection<ExamModel>? allMyExams;
        [ObservableProperty] private ExamModel? selectedExam;
        [ObservableProperty] private ObservableCollection<ExamTypeModel>? examTypes;
        [ObservableProperty] private ExamTypeModel? selectedExamType;
        [ObservableProperty] private ObservableCollection<StudentResultModel>? studentResults;
        [ObservableProperty] private bool isBusy;
        [ObservableProperty] private bool isFilterBusy;
        /// <summary>
        /// Gates every change handler, so setting the default selections inside InitializeAsync
        /// does not fire one results load per property. Refresh clears it, and InitializeAsync sets
        /// it just before its own single load.
        /// </summary>
        private bool _isInitialized;
        [ObservableProperty] private string? message;
        [ObservableProperty] private string? searchText;
        [ObservableProperty] private bool includeArchived;
        #endregion

        #region School Details
        [ObservableProperty] private ObservableCollection<SchoolModel>? schoolDetails;
        /// <summary>
        /// Filled during each results load from the selected term number, along with SchoolCardYear
        /// and ReportCardAssignment.
        /// </summary>
        [ObservableProperty] private string? schoolCardTerm;
        [ObservableProperty] private string? schoolCardYear;
        [ObservableProperty] private string? schoolName;
        [ObservableProperty] private string? schoolPhone;
        [ObservableProperty] private string? schoolEmail;
        [ObservableProperty] private string? schoolAddress;
        [ObservableProperty] private string? reportCardAssignment;
        [ObservableProperty] private string? schoolMotto;
        [ObservableProperty] private string? schoolBadge;
        [ObservableProperty] private string? schoolCurriculum;
        #endregion

        #region Academic Periods
        /// <summary>
        /// These ids come from AcademicPeriodUtility during initialization and are compared with
        /// each result's TaskYearId and TaskTermId and each attendance row's AcademicYearId and
        /// AcademicTermId to build the year and term comparisons.
        /// </summary>
        [ObservableProperty] private int? currentYearId;
        [ObservableProperty] private int? currentTermId;
        [ObservableProperty] private int? previousYearId;
        [ObservableProperty] private int? previousTermId;
        #endregion

        #region Change Handlers
        /// <summary>
        /// LoadStudentsAsync has no await inside, so it finishes before the next line. It selects
        /// the new level's first student, and that change also starts a load if the student
        /// differs; the explicit load on the next line then cancels that one through _resFilterCts.
        /// </summary>
        partial void OnSelectedYearLevelChanged(YearLevelModel? value)
        {
            if (_isInitialized)
            {
                LoadStudentsAsync();
                LoadStudentResultsAsync();
            }
        }

        /// <summary>
        /// Each handler below reruns the whole results load, and only after initialization has
        /// finished.
        /// </summary>
        partial void OnSelectedStudentChanged(StudentModel? value)
        {
            if (_isInitialized)
                LoadStudentResultsAsync();
        }

        partial void OnSelectedYearChanged(SchoolYearModel? value)
        {
            if (_isInitialized)
                LoadStudentResultsAsync();
        }

        partial void OnSelectedTermChanged(SchoolTermModel? value)
        {
            if (_isInitialized)
                LoadStudentResultsAsync();
        }

        partial void OnSelectedExamTypeChanged(ExamTypeModel? value)
        {
            if (_isInitialized)
                LoadStudentResultsAsync();
        }

        partial void OnSearchTextChanged(string? value)
        {
            if (_isInitialized)
                LoadStudentResultsAsync();
        }

        partial void OnIncludeArchivedChanged(bool value)
        {
            if (_isInitialized)
                LoadStudentResultsAsync();
        }

        /// <summary>
        /// Only toggles the position column's visibility; the position itself is computed on every
        /// load regardless of this flag.
        /// </summary>
        partial void OnIncludePositionChanged(bool value)
        {
            PositionVisibility = value ? Visibility.Visible : Visibility.Collapsed;
        }
        #endregion


        /// <summary>
        /// Clearing _isInitialized before calling InitializeAsync is needed: otherwise
        /// InitializeAsync would return at its early check, and resetting the default selections
        /// would fire one load per filter.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false; // Hide refresh button
            IsRefreshBusy = true;     // Show busy indicator

            _isInitialized = false;
            await InitializeAsync();

            IsRefreshVisible = true; // Show refresh button again
            IsRefreshBusy = false;   // Hide busy indicator
        }

        /// <summary>
        /// Must run before the filters react to user changes, since the handlers do nothing until
        /// the flag is set at the end of this method.
        /// </summary>
        public async Task InitializeAsync()
        {
           

            // The flag is cleared so the initializer runs with the cache marked as not yet loaded,
            // on the first call and on every Refresh.
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();


            // If another call finished initializing during this wait, this one stops here instead
            // of rebuilding every list and selection.
            await Task.Delay(1500);
            if (_isInitialized) return;
            // With an empty cache list the selection below becomes null, and LoadStudentsAsync
            // then matches no grade rows, giving an empty student list.
            var listofyearlevel = AppCache.YearLevels;
            // Year Level List
            YearLevels = new ObservableCollection<YearLevelModel>(
                listofyearlevel.Select(x => new YearLevelModel(x)).ToList());

            // Default filter values
            SelectedYearLevel = YearLevels.FirstOrDefault();

            var listofyears = AppCache.Years;
            // School Year List
            SchoolYears = new ObservableCollection<SchoolYearModel>(
                listofyears.Select(x => new SchoolYearModel(x)).ToList());

            // Default filter values
            SelectedYear = SchoolYears.FirstOrDefault();

            var listoftermss = AppCache.Terms;
            // Term List
            SchoolTerms = new ObservableCollection<SchoolTermModel>(
                listoftermss.Select(x => new SchoolTermModel(x)).ToList());

            // Default filter values
            SelectedTerm = SchoolTerms.FirstOrDefault();

            var listofexamTypes = AppCache.ExamTypes;
            // Exam Type List
            ExamTypes = new ObservableCollection<ExamTypeModel>(
                listofexamTypes.Select(x => new ExamTypeModel(x)).ToList());

            // Default filter values
            SelectedExamType = ExamTypes.FirstOrDefault();

            var listofschoolss = AppCache.SchoolData;
            // School Details
            SchoolDetails = new ObservableCollection<SchoolModel>(
                listofschoolss.Select(x => new SchoolModel(x)).ToList());

            // Only the first school record is used; with none, the school fields keep whatever
            // values they already had.
            var st = SchoolDetails.FirstOrDefault();
            if (st != null)
            {
                SchoolName = st.SchoolName;
                SchoolMotto = st.SchoolMotto;
                SchoolBadge = st.Badge;
                SchoolCurriculum = st.SchoolCurriculumName;
                SchoolPhone = st.Phone;
                SchoolEmail = st.SchoolEmail;
                SchoolAddress = st.SchoolAddress;
            }


            // Read once here and reused by every later results load until the next Refresh.
            CurrentYearId = AcademicPeriodUtility.GetCurrentYearId();
            CurrentTermId = AcademicPeriodUtility.GetCurrentTermId();
            PreviousYearId = AcademicPeriodUtility.GetPreviousYearId();
            PreviousTermId = AcademicPeriodUtility.GetPreviousTermId();


            // Students are loaded while the flag is still false, so selecting the first student
            // does not start a load. The final load is started without await, so InitializeAsync
            // returns once that load reaches its first delay.
            await LoadStudentsAsync();
            // Load Student Results
            _isInitialized = true;
            LoadStudentResultsAsync();

        }
        // LOAD STUDENTS
        private async Task LoadStudentsAsync()
        {
            // A null level name matches no grade rows, because Equals against null is false for
            // every non-null GradeName.
            var selectedLevelName = SelectedYearLevel?.LevelName;

            // A set of ids for students whose grade row has the level's name (case-insensitive)
            // and is marked "yes" as current, in any case. The set removes duplicate rows for the
            // same student.
            var validStudentIds = AppCache.StudentGrades
                .Where(x =>
                    x.GradeName?.Equals(
                        selectedLevelName,
                        StringComparison.OrdinalIgnoreCase) == true &&
                    x.IsCurrentGrade?.ToLower() == "yes")
                .Select(x => x.StudentId)
                .ToHashSet();

            // Status must equal "Active" exactly, so other casings are excluded.
            var filteredStudents = AppCache.Students.Where(x =>
                validStudentIds.Contains(x.Id) &&
                x.Status == "Active");

            StudentsList = new ObservableCollection<StudentModel>(
                filteredStudents.Select(x => new StudentModel(x)));

            // After initialization, this selection triggers OnSelectedStudentChanged and therefore
            // a results load.
            SelectedStudent = StudentsList.FirstOrDefault();
        }

        /// <summary>
        /// Shared across loads: each new load cancels the previous token and replaces it with its
        /// own.
        /// </summary>
        private CancellationTokenSource? _resFilterCts;

        /// <summary>
        /// Builds the report-card model for the selected student under the current year, term,
        /// level and exam type filters, and replaces the contents of Students with it.
        /// </summary>
        private async Task LoadStudentResultsAsync()
        {
            // The token is passed only to the delay below, so cancellation is observed only during
            // that delay. A superseded run throws OperationCanceledException there, which the
            // catch ignores; a run already past the delay carries on.
            _resFilterCts?.Cancel();
            _resFilterCts = new CancellationTokenSource();
            var ct = _resFilterCts.Token;

            try
            {
                IsScreenBusy = true;
                IsFilterBusy = true;

                // This short pause debounces bursts of changes, such as typing in the search box:
                // each new change cancels the waiting run, so only the last change goes on to
                // compute.
                await Task.Delay(100, ct);

                // ================= CLEAR =================
                if (Students == null)
                    Students = new ObservableCollection<StudentModel>();

                // Cleared before filtering, so an early return below leaves no stale card on
                // screen.
                Students.Clear();

                // ================= FILTER VALUES =================

                var selectedYearName = SelectedYear?.Name;
                // The selections are captured once so that every filter in this run uses the same
                // values.
                var selectedTermNum = SelectedTerm?.TermNumber;
                var selectedLevelName = SelectedYearLevel?.LevelName;
                var selectedExamTypeName = SelectedExamType?.Name;
                var selectedStudentId = SelectedStudent?.Id;
                SchoolCardYear = SelectedYear?.Name;
                ReportCardAssignment = SelectedExamType?.Name;


                // Any term number outside 1 to 4, including none selected, shows "Unknown
                // Semester".
                SchoolCardTerm = selectedTermNum switch
                {
                    1 => "First Semester",
                    2 => "Second Semester",
                    3 => "Third Semester",
                    4 => "Fourth Semester",
                    _ => "Unknown Semester"
                };

                var search = SearchText?
                    .Trim()
                    .ToLowerInvariant();

                // ================= STATIC DATA =================

                var attendanceRecords = AppCache.StudentAttendance;
                // These cached collections are only read here, for the house and class teacher
                // lookups further down.
                var clubMemberships = AppCache.ClubMemberships;
                var streams = AppCache.Streams;


                // Only the selected student is built into a card; the class-wide ranking is
                // computed separately by GetStudentPosition.
                var students = AppCache.Students
                    .Where(x => x.Id == selectedStudentId)
                    .ToList();




                // ================= STUDENT RESULTS =================

                var studentResultsList = AppCache.StudentResults != null ? AppCache.StudentResults
                                .Where(x =>
                                  (IncludeArchived || x.IsArchived?.ToLower() != "yes") &&
                                    x.TaskYear == selectedYearName &&
                                    x.TaskTerm == selectedTermNum &&
                                    x.TaskYearLevel == selectedLevelName &&
                                    x.TaskName == selectedExamTypeName &&
                                    x.StudentId == selectedStudentId)
                                .Select(x => new StudentResultModel(x))
                                .ToList() : [];

                // A result counts only if year, term, level, exam type and student all match
                // exactly, using case-sensitive comparison. Rows whose IsArchived is "yes" in any
                // case are left out unless IncludeArchived is set, and a null IsArchived counts as
                // not archived. With no match, the message is shown and the method returns; the
                // finally block still clears the busy flags.
                if (!studentResultsList.Any())
                {

                    MessageBox.Show(
                    "No student results were found for the selected Year, Term, Class, Exam, and Student.",
                    "No Results Found",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                    return;
                }

                // ================= INDEX UNIT MARKS =================

                var unitMarkLookup = (AppCache.UnitMarks != null ? AppCache.UnitMarks
                .Where(x =>
                    IncludeArchived || x.IsArchived?.ToLower() != "yes"
                )
                .Select(x => new UnitMarkModel(x))
                .ToList() : [])
                .GroupBy(x => x.RelatedStudentExamId)
                .ToDictionary(
                    g => g.Key,
                    g => g.ToList()
                );

                // ================= ATTACH UNITS TO RESULTS =================

                foreach (var result in studentResultsList)
                {
                    // The unit-mark lookup groups non-archived unit marks by RelatedStudentExamId,
                    // so each result collects the marks whose related id equals its own Id.
                    unitMarkLookup.TryGetValue(
                        result.Id,
                        out var units);

                    // Starting from an empty collection means each unit appears once, whatever the
                    // model held on construction.
                    result.ReportCardUnitMarks ??= [];

                    result.ReportCardUnitMarks.Clear();

                    if (units != null)
                    {
                        foreach (var unit in units)
                            result.ReportCardUnitMarks.Add(unit);

                        result.UnitsCount = units.Count;

                        // Missing credit units count as 0.
                        result.CreditUnitsCount = units.Sum(x => x.CreditUnits ?? 0);

                        // A unit with no MaxScore counts as out of 100 and one with no Score as 0.
                        // For example, units of 45/50 and null/null total 45 of 150.
                        result.UnitsMaxScoreTotal = units.Sum(x =>
                            x.MaxScore ?? 100);

                        result.UnitsStudentScoreTotal = units.Sum(x =>
                            x.Score ?? 0);

                        // The maximum-positive check avoids dividing by zero. For example, 45 of
                        // 150 gives 30.
                        result.Percentage =
                            result.UnitsMaxScoreTotal > 0
                                ? (double)result.UnitsStudentScoreTotal!.Value /
                                  result.UnitsMaxScoreTotal!.Value * 100
                                : 0;

                        result.PercentageText =
                            $"{result.Percentage:F0}%";

                        // Scales to a 120-unit bar at 100%, so 75% gives a width of 90.
                        result.BarWidth =
                            result.Percentage / 100 * 120;

                        // The arms are tried top-down, so 72 falls through to "Very Good" and
                        // anything under 50 is "Needs Support".
                        result.Competency =
                            result.Percentage switch
                            {
                                >= 90 => "Outstanding",
                                >= 80 => "Excellent",
                                >= 70 => "Very Good",
                                >= 60 => "Good",
                                >= 50 => "Developing",
                                _ => "Needs Support"
                            };

                        // Uses wider bands than the competency text: 80 and above is green, 65 to
                        // 79 blue, 50 to 64 orange, and below that red.
                        result.BarBrush =
                            result.Percentage switch
                            {
                                >= 80 => PositiveBrush,
                                >= 65 => System.Windows.Media.Brushes.DodgerBlue,
                                >= 50 => System.Windows.Media.Brushes.DarkOrange,
                                _ => NegativeBrush
                            };
                    }
                    else
                    {
                        // A result with no unit marks gets zero counts; its percentage, bar and
                        // competency are not set here.
                        result.UnitsCount = 0;

                        result.CreditUnitsCount = 0;

                        result.UnitsMaxScoreTotal = 0;

                        result.UnitsMaxScoreTotal = 0;
                    }
                }

                // ================= GROUP SUBJECTS =================

                var studentSubjectMap = studentResultsList
                    .GroupBy(x => x.StudentId)
                    .ToDictionary(
                        g => g.Key,
                        g => g.ToList()
                    );

                // ================= BUILD STUDENTS =================

                foreach (var student in students)
                {
                    // Each card is a new model wrapping the cached student, so nothing carries
                    // over from an earlier load.
                    var model = new StudentModel(student);

                    // Results were already filtered to one student, so this map holds at most that
                    // student's list.
                    studentSubjectMap.TryGetValue(
                        model.Id,
                        out var subjectResults);

                    model.SubjectResults =
                        new ObservableCollection<StudentResultModel>();

                    // These are running totals over every subject result, with a missing score or
                    // maximum counting as 0.
                    var expected = 0;
                    var student2 = 0;

                    if (subjectResults != null)
                    {
                        foreach (var result in subjectResults)
                        {
                            model.SubjectResults.Add(result);

                            expected += result.MaxScore ?? 0;

                            student2 += result.Score ?? 0;
                        }
                    }

                    model.TotalExpectedSubjectsScore = expected;

                    model.TotalStudentSubjectsScore = student2;


                    // The cast to double? makes this floating-point division; for example, 180 of
                    // 200 gives 90.
                    model.OverallScorePercentage =
                        model.TotalStudentSubjectsScore /
                        (double?)model.TotalExpectedSubjectsScore * 100;

                    // The position is computed from the whole class under the same filters, not
                    // from this student's results alone.
                    var position = GetStudentPosition(student.Id);
                    model.StudentPosition = position;

                    // The year and term buckets filter independently: the term buckets match only
                    // TaskTermId and do not check the year. Only results with a Performance value
                    // count.
                    var prevYearResults = model.SubjectResults
                .Where(x =>
                    x.TaskYearId == PreviousYearId &&
                    x.Performance != null)
                .ToList();

                    var currentYearResults = model.SubjectResults
                        .Where(x =>
                            x.TaskYearId == CurrentYearId &&
                            x.Performance != null)
                        .ToList();

                    var prevTermResults = model.SubjectResults
                        .Where(x =>
                            x.TaskTermId == PreviousTermId &&
                            x.Performance != null)
                        .ToList();

                    var currentTermResults = model.SubjectResults
                        .Where(x =>
                            x.TaskTermId == CurrentTermId &&
                            x.Performance != null)
                        .ToList();

                    // An empty bucket averages to 0, so growth against an empty period equals the
                    // other period's full average; for example, a current 72.5 against no previous
                    // data gives +72.5.
                    var prevYearAverage = prevYearResults.Any()
                        ? prevYearResults.Average(x => x.Performance!.Value)
                        : 0;

                    var currentYearAverage = currentYearResults.Any()
                        ? currentYearResults.Average(x => x.Performance!.Value)
                        : 0;

                    var prevTermAverage = prevTermResults.Any()
                        ? prevTermResults.Average(x => x.Performance!.Value)
                        : 0;

                    var currentTermAverage = currentTermResults.Any()
                        ? currentTermResults.Average(x => x.Performance!.Value)
                        : 0;

                    var yearGrowth = currentYearAverage - prevYearAverage;
                    var termGrowth = currentTermAverage - prevTermAverage;

                    model.CurrentYearPerf = $"{currentYearAverage:F1}%";
                    model.PreviousYearPerf = $"{prevYearAverage:F1}%";

                    // The three-section format shows a plus sign for gains and a minus sign for
                    // losses: 3.26 gives "+3.3%". A value that rounds to zero, such as -0.04, uses
                    // the third section and gives "0.0%".
                    model.YearPerfGrowth =
                        $"{(yearGrowth):+0.0;-0.0;0.0}%";

                    model.CurrentTermPerf = $"{currentTermAverage:F1}%";
                    model.PreviousTermPerf = $"{prevTermAverage:F1}%";

                    model.TermPerfGrowth =
                        $"{(termGrowth):+0.0;-0.0;0.0}%";

                    // Green for a gain, red for a loss, gray for no change.
                    model.YearPerformanceGrowthColor =
                        yearGrowth > 0 ? PositiveBrush :
                        yearGrowth < 0 ? NegativeBrush :
                        NeutralBrush;


                    model.TermPerformanceGrowthColor =
                        termGrowth > 0 ? PositiveBrush :
                        termGrowth < 0 ? NegativeBrush :
                        NeutralBrush;

                    // Only subjects with both a score and a maximum count here, unlike the totals
                    // above, where nulls count as 0. For example, 40/50 and null/50 give 40% above
                    // but 80% here.
                    var gradedSubjects = model.SubjectResults
                        .Where(x =>
                            x.Score != null &&
                            x.MaxScore != null)
                        .ToList();

                    model.TotalSubjects =
                        gradedSubjects.Count;

                    model.TotalScore =
                        gradedSubjects.Sum(x => x.Score!.Value);

                    model.TotalMaxScore =
                        gradedSubjects.Sum(x => x.MaxScore!.Value);

                    // A zero total maximum gives 0 instead of a division by zero.
                    var performance =
                        model.TotalMaxScore == 0
                            ? 0
                            : (double)model.TotalScore /
                              model.TotalMaxScore * 100;

                    // Averages over every subject result, not just graded ones, and an unknown or
                    // missing grade counts as 0.0. For example, A, B+ and C give (4.0 + 3.3 + 2.0)
                    // / 3 = 3.1.
                    var gpa = model.SubjectResults.Any()
                        ? model.SubjectResults.Average(x =>
                            GetGpa(x.Grade))
                        : 0.0;

                    // The letter grade comes from the percentage, not the GPA; for example, 77.4
                    // gives "B+".
                    var overallGrade =

                        performance switch
                        {
                            >= 90 => "A+",
                            >= 85 => "A",
                            >= 80 => "A-",

                            >= 75 => "B+",
                            >= 70 => "B",
                            >= 65 => "B-",

                            >= 60 => "C+",
                            >= 55 => "C",
                            >= 50 => "C-",

                            >= 45 => "D+",
                            >= 40 => "D",

                            _ => "F"
                        };


                    // Uses the GPA; the 3.1 from the example above falls to "Merit".
                    var classification =

                        gpa switch
                        {
                            >= 3.7 => "High Distinction",
                            >= 3.3 => "Distinction",
                            >= 3.0 => "Merit",
                            >= 2.0 => "Pass",
                            >= 1.0 => "Conditional Pass",
                            _ => "Fail"
                        };


                    // Uses fewer bands than the classification text: 3.3 and above is green, 2.0
                    // to 3.29 blue, 1.0 to 1.99 orange, and below that red.
                    var classificationColor =
                        gpa switch
                        {
                            >= 3.3 => PositiveBrush,
                            >= 2.0 => System.Windows.Media.Brushes.DodgerBlue,
                            >= 1.0 => System.Windows.Media.Brushes.DarkOrange,
                            _ => NegativeBrush
                        };
                    // Formatted to one decimal place for the percentage and two for the GPA.
                    model.OverallPerformance =
                        $"{performance:F1}%";
                    model.Gpa =
                        $"{gpa:F2}";

                    model.OverallGrade =
                        overallGrade;


                    model.Classification =
                        classification;

                    model.ClassificationColor =
                        classificationColor;


                    // ---------------- ATTENDANCE ----------------

                    var studentAttendance = attendanceRecords
                       .Where(x => x.StudentId == student?.Id);

                    #region CURRENT YEAR

                    // For each period, only rows whose status is exactly "Present" count as
                    // present, and the rate is present rows over all rows times 100; for example,
                    // 45 of 50 gives 90.0. A period with no rows gives 0.
                    var cyAttendance = studentAttendance
                        .Where(x =>
                            x.AcademicYearId == CurrentYearId);

                    var cyPresent = cyAttendance.Count(x =>
                        x.AttendanceStatus == "Present");

                    var cyTotal = cyAttendance.Count();

                    var currentYearAttendance =
                        cyTotal == 0
                            ? 0
                            : (double)cyPresent / cyTotal * 100;

                    #endregion


                    #region PREVIOUS YEAR

                    // The previous year is computed the same way, using PreviousYearId.
                    var pyAttendance = studentAttendance
                        .Where(x =>
                            x.AcademicYearId == PreviousYearId);

                    var pyPresent = pyAttendance.Count(x =>
                        x.AttendanceStatus == "Present");

                    var pyTotal = pyAttendance.Count();

                    var previousYearAttendance =
                        pyTotal == 0
                            ? 0
                            : (double)pyPresent / pyTotal * 100;

                    #endregion


                    #region CURRENT TERM

                    // The term buckets match only AcademicTermId, so a term id is not checked
                    // against the year.
                    var ctAttendance = studentAttendance
                        .Where(x =>
                            x.AcademicTermId == CurrentTermId);

                    var ctPresent = ctAttendance.Count(x =>
                        x.AttendanceStatus == "Present");

                    var ctTotal = ctAttendance.Count();

                    var currentTermAttendance =
                        ctTotal == 0
                            ? 0
                            : (double)ctPresent / ctTotal * 100;

                    #endregion


                    #region PREVIOUS TERM

                    // The previous term is computed the same way, using PreviousTermId.
                    var ptAttendance = studentAttendance
                        .Where(x =>
                            x.AcademicTermId == PreviousTermId);

                    var ptPresent = ptAttendance.Count(x =>
                        x.AttendanceStatus == "Present");

                    var ptTotal = ptAttendance.Count();

                    var previousTermAttendance =
                        ptTotal == 0
                            ? 0
                            : (double)ptPresent / ptTotal * 100;

                    #endregion


                    // An empty period counts as 0%, so growth against it equals the other period's
                    // full rate.
                    var yearAttendanceGrowth =
               currentYearAttendance - previousYearAttendance;

                    var termAttendanceGrowth =
                        currentTermAttendance - previousTermAttendance;

                    // ASSIGN VALUES

                    model.CurrentYearAttendance =
                        $"{currentYearAttendance:F1}%";

                    model.PreviousYearAttendance =
                        $"{previousYearAttendance:F1}%";

                    // Uses the same three-section format as the performance growth, so a change
                    // that rounds to zero reads "0.0%".
                    model.YearAttendanceGrowth =
                        $"{currentYearAttendance - previousYearAttendance:+0.0;-0.0;0.0}%";

                    // The year and term attendance colors follow the same gain, loss and no-change
                    // rule as the performance colors.
                    model.YearAttendanceGrowthColor =
                       yearAttendanceGrowth > 0 ? PositiveBrush :
                       yearAttendanceGrowth < 0 ? NegativeBrush :
                       NeutralBrush;
                    model.CurrentTermAttendance =
                        $"{currentTermAttendance:F1}%";

                    model.PreviousTermAttendance =
                        $"{previousTermAttendance:F1}%";

                    model.TermAttendanceGrowth =
                        $"{currentTermAttendance - previousTermAttendance:+0.0;-0.0;0.0}%";

                    model.TermAttendanceGrowthColor =
                      termAttendanceGrowth > 0 ? PositiveBrush :
                      termAttendanceGrowth < 0 ? NegativeBrush :
                      NeutralBrush;

                    // ---------------- HOUSE ----------------

                    var student_house = clubMemberships.FirstOrDefault(x => x.StudentId == model.Id);
                    // The first membership row for the student is shown as the house; with none it
                    // is null.
                    model.StudentHouse = student_house?.ClubName;

                    // ---------------- TEACHER ----------------

                    var student_teacher = streams.FirstOrDefault(x => x.Id == model.StreamId && x.LevelId == SelectedYearLevel?.Id);

                    // The stream must match both the student's StreamId and the selected level's
                    // Id; with no match the teacher is null.
                    model.ClassTeacher = student_teacher?.TeacherNames;

                    // =========================================================
                    // ADD STUDENT
                    // =========================================================

                    Students.Add(model);
                }
            }
            catch (OperationCanceledException)
            {
                // Ignore cancelled searches
            }
            catch (Exception ex)
            {
                // Any other failure is shown to the user, and Students keeps whatever was added
                // before the error.
                MessageBox.Show(
                    ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            finally
            {
                // Runs on success, early return, cancellation and error alike, so the busy
                // indicators always clear.
                IsScreenBusy = false;
                IsFilterBusy = false;
            }
        }

        #region HELPER METHODS

        /// <summary>
        /// Ranks every student with a result, archived ones only when IncludeArchived is set, for
        /// the selected year, term, level and exam by summed raw Score, with missing scores
        /// counted as 0. A student absent from the ranking gets 0, because FirstOrDefault on a
        /// value tuple yields (0, 0).
        /// </summary>
        public int GetStudentPosition(
    int studentId)
        {
            // These filters match those of the results load, without the student filter, so every
            // classmate with a result is ranked.
            var selectedYearName = SelectedYear?.Name;
            var selectedTermNum = SelectedTerm?.TermNumber;
            var selectedLevelName = SelectedYearLevel?.LevelName;
            var selectedExamTypeName = SelectedExamType?.Name;

            // =====================================================
            // GET ALL MATCHING RESULTS
            // =====================================================

            var filteredResults = AppCache.StudentResults != null ? AppCache.StudentResults
                .Where(x =>
                    (IncludeArchived || x.IsArchived?.ToLower() != "yes") &&
                    x.TaskYear == selectedYearName &&
                    x.TaskTerm == selectedTermNum &&
                    x.TaskYearLevel == selectedLevelName &&
                    x.TaskName == selectedExamTypeName)
                .Select(x => new StudentResultModel(x))
                .ToList() : [];

            // =====================================================
            // GROUP BY STUDENT
            // =====================================================

            var rankedStudents = filteredResults
                .GroupBy(x => x.StudentId)
                .Select(g => new
                {
                    StudentId = g.Key,

                    TotalScore = g.Sum(x => x.Score ?? 0),

                    TotalMaxScore = g.Sum(x => x.MaxScore ?? 0)
                })
                .OrderByDescending(x => x.TotalScore)
                .ToList();

            // =====================================================
            // CALCULATE POSITION
            // =====================================================

            var position = 0;

            // Starting below any real total means the first student always opens a new position,
            // which is 1.
            var lastScore = int.MinValue;

            var rank = 0;

            var result = new List<(int StudentId, int Position)>();
            foreach (var student in rankedStudents)
            {
                // Tied totals share a position and the next different total skips ahead; for
                // example, totals of 300, 280, 280 and 250 give positions 1, 2, 2 and 4.
                rank++;

                if (student.TotalScore != lastScore)
                {
                    position = rank;

                    lastScore = student.TotalScore;
                }

                // A result without a StudentId is ranked under id 0.
                result.Add((student.StudentId.GetValueOrDefault(), position));
            }

            // =====================================================
            // FIND SELECTED STUDENT POSITION
            // =====================================================

            return result
                .FirstOrDefault(x => x.Item1 == studentId)
                .Item2;
        }

        /// <summary>
        /// The command takes the element to export as its parameter, typically the report card
        /// itself.
        /// </summary>
        [RelayCommand]
        public void ExportStudentReportCard(UIElement reportCard)
        {
            if (reportCard == null)
            {
                MessageBox.Show("Report card not found.");
                return;
            }

            try
            {
                // Measuring with unbounded space lets the card report its full natural size, and
                // arranging it at that size gives the RenderSize that SaveVisualAsPdf reads, so
                // the export is not clipped to the visible area.
                IsBusy = true;

                // Force full layout calculation
                reportCard.Measure(new Size(
                    double.PositiveInfinity,
                    double.PositiveInfinity));

                reportCard.Arrange(new Rect(
                    reportCard.DesiredSize));

                reportCard.UpdateLayout();

                // The files go into a "Generated_Report_Cards" folder under the user's Documents
                // folder.
                string folder = System.IO.Path.Combine(
                    Environment.GetFolderPath(
                        Environment.SpecialFolder.MyDocuments),
                    "Generated_Report_Cards");

                // Creating a folder that already exists does nothing, so this is safe to repeat on
                // every export.
                Directory.CreateDirectory(folder);

                // The name combines the current selections with a timestamp accurate to the
                // second, so repeated exports write separate files.
                string fileName = System.IO.Path.Combine(
                    folder,
                    $"{SelectedStudent?.Names}, {SelectedYear?.Name},  Term {SelectedTerm?.TermNumber}. {SelectedExamType?.Name}__{SelectedYearLevel?.LevelName} Card Genaretd At{DateTime.Now:yyyyMMdd_HHmmss}.pdf");

                SaveVisualAsPdf(reportCard, fileName);

                IsBusy = false;

                MessageBox.Show(
                    "Report card exported successfully.\n\n" + fileName,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // A layout, render or save failure ends up here and is reported to the user.
                MessageBox.Show(
                    ex.Message,
                    "Export Failed",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Static and shared by every card, this brush colors gains, high bars and high
        /// classifications; the two brushes below color losses and no change.
        /// </summary>
        private static readonly SolidColorBrush PositiveBrush =
    new SolidColorBrush(
        Color.FromRgb(22, 163, 74)); // Green

        private static readonly SolidColorBrush NegativeBrush =
            new SolidColorBrush(
                Color.FromRgb(220, 38, 38)); // Red

        private static readonly SolidColorBrush NeutralBrush =
            new SolidColorBrush(
                Color.FromRgb(107, 114, 128)); // Gray

        /// <summary>
        /// Input is trimmed and upper-cased first, so " b+ " maps to 3.3. Null or any unlisted
        /// grade maps to 0.0.
        /// </summary>
        internal static double GetGpa(string? grade)
        {
            return grade?.Trim().ToUpper() switch
            {
                "A+" => 4.0,
                "A" => 4.0,
                "A-" => 3.7,

                "B+" => 3.3,
                "B" => 3.0,
                "B-" => 2.7,

                "C+" => 2.3,
                "C" => 2.0,
                "C-" => 1.7,
                "D+" => 1.3,
                "D" => 1,
                "D-" => 0.7,
                "E" => 0.3,
                "F" => 0.0,

                _ => 0.0
            };
        }
        /// <summary>
        /// Rasterizes the element and places the image as the only content of a PDF page sized to
        /// match it.
        /// </summary>
        private void SaveVisualAsPdf(
    UIElement visual,
    string filePath)
        {
            // Use actual RenderSize
            double width = visual.RenderSize.Width;
            // Relies on the layout pass in ExportStudentReportCard having set RenderSize to the
            // card's full size.
            double height = visual.RenderSize.Height;

            // Create high-quality bitmap
            var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(
                (int)(width * (300 / 96.0)),   // 300 DPI width
                (int)(height * (300 / 96.0)),  // 300 DPI height
                300, 300,
                System.Windows.Media.PixelFormats.Pbgra32);

            // The pixel size is the device-independent size scaled by 300/96 and truncated; for
            // example, 800×1100 becomes 2500×3437.
            bitmap.Render(visual);

            // Convert bitmap to PNG byte[]
            byte[] imageBytes;
            // The bitmap is encoded as PNG bytes so PdfSharp can load it from a stream.
            using (var ms = new System.IO.MemoryStream())
            {
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(
                    System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));

                encoder.Save(ms);
                imageBytes = ms.ToArray();
            }

            // Create PDF
            var document = new PdfSharp.Pdf.PdfDocument();
            document.Info.Title = "Student Report Card";

            var page = document.AddPage();

            // Set page size to match visual aspect ratio (px -> points)
            page.Width = PdfSharp.Drawing.XUnit.FromPoint(width * 72.0 / 96.0);
            // Device-independent units convert to points at 72/96, so 800×1100 becomes a 600×825
            // pt page.
            page.Height = PdfSharp.Drawing.XUnit.FromPoint(height * 72.0 / 96.0);

            using (var gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page))
            using (var stream = new System.IO.MemoryStream(imageBytes))
            using (var xImage = PdfSharp.Drawing.XImage.FromStream(stream))
            {
                // Draw image to fill page maintaining aspect ratio
                double margin = 0;
                double drawWidth = page.Width.Point - margin * 2;
                double drawHeight = page.Height.Point - margin * 2;

                // The image and page aspects nearly match, since both come from the same size; any
                // small difference from truncation is absorbed here.
                double aspect = xImage.PixelWidth / (double)xImage.PixelHeight;
                double pageAspect = drawWidth / drawHeight;

                double finalW, finalH;
                // For example, an image aspect of 2500/3437 (about 0.7274) beats a page aspect of
                // 600/825 (about 0.7273), so the width fills 600 pt and the height comes out at
                // about 824.9 pt.
                if (aspect > pageAspect)
                {
                    finalW = drawWidth;
                    finalH = finalW / aspect;
                }
                else
                {
                    finalH = drawHeight;
                    finalW = finalH * aspect;
                }

                // The leftover space is split evenly, centering the image; in the example above, y
                // is about 0.05 pt.
                double x = (page.Width.Point - finalW) / 2;
                double y = (page.Height.Point - finalH) / 2;

                gfx.DrawImage(xImage, x, y, finalW, finalH);
            }

            // The PDF is written to disk only after drawing has finished and the graphics object
            // is disposed.
            document.Save(filePath);
            document.Close();
        }
        #endregion
    }
}
