/*
 * A view model for a school classes screen, built on CommunityToolkit MVVM source generators. Each
 * private field marked ObservableProperty becomes a bindable property that raises change
 * notification, and the generated partial On...Changed hooks rerun filtered loads when a selection
 * changes. InitializeAsync reloads the shared AppCache and then awaits LoadPeriodsAsync,
 * LoadClassesAsync and LoadCriticalAsync in turn. Each lookup list built from the cache starts
 * with a "Select" placeholder whose Id is -1. The filter loads wait 300 ms and cancel any earlier
 * pending run through their own CancellationTokenSource, so only the latest request in a burst
 * reaches the data.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Object = System.Object;
using String = System.String;

namespace SchoolUI.PageModels
{
    public partial class SchoolClassesPageModel : ObservableObject
    {
        /// <summary>
        /// A plain public field, not an observable property, so assigning it later raises no change
        /// notification.
        /// </summary>
        public string _module = "Classes Module";

        [ObservableProperty]
        private bool isVisible = true;

        /// <summary>
        /// Starts true. The filter loads set it false while they work and true when they finish, so
        /// it runs opposite to IsFilterBusy.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        /// <summary>
        /// Filled in LoadCriticalAsync from AppCache.TimeTables, with no placeholder and no archive
        /// filter.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<TimeTableModel> timeTablesTwo = new ObservableCollection<TimeTableModel>();

        /// <summary>
        /// These four brushes style two tabs. The starting values match the state that
        /// ToggleBooksVisibility sets.
        /// </summary>
        [ObservableProperty]
        private Brush acolor = Brushes.Transparent;

        [ObservableProperty]
        private Brush bcolor = Brushes.DarkCyan;

        [ObservableProperty]
        private Brush tcolorone = Brushes.DarkCyan;

        [ObservableProperty]
        private Brush tcolortwo = Brushes.White;

        /// <summary>
        /// Paired with IsTwoVisible. Each toggle command sets one of them true and the other false.
        /// </summary>
        [ObservableProperty]
        private bool isOneVisible = true;

        /// <summary>
        /// The generator calls these hooks only after the stored value has actually changed. Until
        /// _isInitialized is set, they do nothing, so assignments made before InitializeAsync start
        /// no reloads.
        /// </summary>
        partial void OnSelectedStreamChanged(StreamModel value)
        {
            if (!_isInitialized) return;
            _ = ReloadSchedulesAsync();
        }

        partial void OnSelectedYearLevelChanged(YearLevelModel value)
        {
            if (!_isInitialized) return;
            _ = ReloadSchedulesAsync();
        }

        partial void OnSelectedSubjectChanged(SubjectModel value)
        {
            if (!_isInitialized) return;
            _ = ReloadSchedulesAsync();
        }

        partial void OnSelectedEmployeeChanged(EmployeeModel value)
        {
            if (!_isInitialized) return;
            _ = ReloadSchedulesAsync();
        }

        partial void OnSelectedClassroomChanged(ClassroomModel? value)
        {
            if (!_isInitialized) return;
            _ = ReloadSchedulesAsync();
        }

        /// <summary>
        /// Unlike the other hooks, a change to AddSubject reruns only the course-unit filter.
        /// </summary>
        partial void OnAddSubjectChanged(SubjectModel? value)
        {
            if (!_isInitialized) return;
            _ = LoadCrsAsync();
        }

        /// <summary>
        /// Reloading reapplies the IsArchived check in LoadPeriodsAsync with the new flag.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (!_isInitialized) return;
            _ = ReloadSchedulesAsync();
        }

        #region Classes

        [ObservableProperty]
        private ObservableCollection<StreamModel> streams_;

        [ObservableProperty]
        private StreamModel addStream;


        [ObservableProperty]
        private StreamModel selectedStream;

        #endregion


        #region Courses

        [ObservableProperty]
        private ObservableCollection<SchoolClassModel> schoolClasses;

        [ObservableProperty]
        private ObservableCollection<CourseUnitModel> courseUnits;

        [ObservableProperty]
        private ObservableCollection<YearLevelModel> yearLevels;

        [ObservableProperty]
        private YearLevelModel selectedYearLevel;

        #endregion





        #region Subjects

        [ObservableProperty]
        private ObservableCollection<SubjectModel> subjects;

        [ObservableProperty]
        private SubjectModel selectedSubject;

        #endregion

        #region Employees

        [ObservableProperty]
        private ObservableCollection<EmployeeModel> employees;

        [ObservableProperty]
        private EmployeeModel selectedEmployee;

        #endregion

        #region Classrooms

        [ObservableProperty]
        private ObservableCollection<ClassroomModel> classrooms = new();

        [ObservableProperty]
        private ClassroomModel? selectedClassroom;

        #endregion

        #region Periods

        [ObservableProperty]
        private ObservableCollection<PeriodModel> periods = new();

        /// <summary>
        /// Periods holds every cached period behind a placeholder. AllPeriods is the
        /// archive-filtered list with no placeholder.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PeriodModel> allPeriods = new();

        [ObservableProperty]
        private string addPeriodName = string.Empty;

        [ObservableProperty]
        private string addPeriodStart = string.Empty;

        [ObservableProperty]
        private string addPeriodEnd = string.Empty;

        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private bool isTimeFormVisible;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;

        [ObservableProperty]
        private string message = string.Empty;

        #endregion

        [ObservableProperty]
        private string addClassName = string.Empty;

        [ObservableProperty]
        private SubjectModel? addSubject;

        [ObservableProperty]
        private EmployeeModel? addEmployee;

        [ObservableProperty]
        private YearLevelModel? addYearLevel;

        [ObservableProperty]
        private ClassroomModel? addClassroom;

        #region Others

        /// <summary>
        /// Read by every change hook. Set in InitializeAsync and cleared by Refresh.
        /// </summary>
        private bool _isInitialized;

        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private bool isRefreshBusy;

        #endregion


        #region Details 

        [ObservableProperty]
        private PeriodModel? selectedPeriodDetail;

        [ObservableProperty]
        private SchoolClassModel? selectedDetail;

        [ObservableProperty]
        private bool isPeriodDetailsVisible;

        [ObservableProperty]
        private bool isDetailsVisible;

        [ObservableProperty]
        private bool isTimeDetailsVisible;

        [ObservableProperty]
        private string day = string.Empty;

        [ObservableProperty]
        private int? choiceClassId;

        [ObservableProperty]
        private PeriodModel? choiceTimePeriod;

        [ObservableProperty]
        private TimeTableModel? selectedTimeDetail;

        #endregion



        [ObservableProperty]
        private bool isTwoVisible;

        /// <summary>
        /// Each source belongs to the newest pending run of its loader. A new run cancels the old
        /// one and replaces it.
        /// </summary>
        private CancellationTokenSource? _crsFilterCts;
        private CancellationTokenSource? _prdFilterCts;
        private CancellationTokenSource? _clsFilterCts;



        #region Streams
        /// <summary>
        /// Both flags are cleared first. Otherwise InitializeAsync would return before rebuilding
        /// the lists, and the cache would not reload. The cache initializer then runs twice, once
        /// here and once inside InitializeAsync.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await InitializeAsync();
            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Every call resets the cache flag, reloads the cache and waits 1.5 s. Only the first call
        /// after the flag is cleared goes on to rebuild the lists. A later call still refreshes the
        /// cache but leaves the lists as they are.
        /// </summary>
        public async Task InitializeAsync()
        {
        
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500);
            if (_isInitialized)
            {
                return;
            }

            // The flag is set before the loads run. A second call that reaches this check during
            // loading therefore returns early. Any selection assignment during LoadCriticalAsync
            // that changes a value now fires its hook.
            _isInitialized = true;

            // These loads are awaited, so InitializeAsync returns after the lists are filled, and
            // an exception thrown inside them reaches the caller.
            await LoadPeriodsAsync();

            await LoadClassesAsync();

            await LoadCriticalAsync();

          
        }

        /// <summary>
        /// There is no await in this method, so it finishes its work before returning. It reads
        /// each list from AppCache, wraps every entity in its model type and puts the placeholder
        /// at index 0.
        /// </summary>
        private async Task LoadCriticalAsync()
        {
            //LOAD YEARLEVEL 
            var yearLevelsDb = AppCache.YearLevels;

            // A placeholder entity that exists only in memory. Its Id of -1 marks the "no choice"
            // entry in each lookup list.
            var yearLevelFirst = new YearLevel
            {
                Id = -1,
                LevelName = "Select"
            };

            var yearLevelList = yearLevelsDb.Select(x => new YearLevelModel(x)).ToList();
            yearLevelList.Insert(0, new YearLevelModel(yearLevelFirst));

            YearLevels = new ObservableCollection<YearLevelModel>(yearLevelList);

            // The filter selection starts on the first real level when one exists. For example,
            // three cached levels give four entries, and index 1 is selected. With an empty cache
            // only the placeholder is left, so the selection becomes null. The add-form selection
            // gets the placeholder.
            SelectedYearLevel = YearLevels.Count > 1 ? YearLevels[1] : null;
            AddYearLevel = YearLevels.First();

            //LOAD EMPLOYEES 
            var empsDb = AppCache.Employees;

            var employeesFirst = new Employee
            {
                Id = -1,
                Names = "Select"
            };

            var empList = empsDb.Select(x => new EmployeeModel(x)).ToList();
            empList.Insert(0, new EmployeeModel(employeesFirst));
            Employees = new ObservableCollection<EmployeeModel>(empList);

            // For employees, subjects, classrooms and streams, both the filter selection and the
            // add-form selection start on the placeholder. When a value changes, the hook fires
            // because _isInitialized is already true.
            SelectedEmployee = Employees.First();
            AddEmployee = Employees.First();

            //LOAD SUBJECTS 
            var subjectsDb = AppCache.Subjects;

            var subjectFirst = new Subject
            {
                Id = -1,
                Name = "Select"
            };

            var sbjList = subjectsDb.Select(x => new SubjectModel(x)).ToList();
            sbjList.Insert(0, new SubjectModel(subjectFirst));
            Subjects = new ObservableCollection<SubjectModel>(sbjList);

            SelectedSubject = Subjects.First();
            AddSubject = Subjects.First();

            //LOAD CLASSROOMS 
            var classroomsDb = AppCache.Classrooms;

            var classroomFirst = new Classroom
            {
                Id = -1,
                RoomName = "Select"
            };

            var clsList = classroomsDb.Select(x => new ClassroomModel(x)).ToList();
            clsList.Insert(0, new ClassroomModel(classroomFirst));
            Classrooms = new ObservableCollection<ClassroomModel>(clsList);

            SelectedClassroom = Classrooms.First();
            AddClassroom = Classrooms.First();

            //LOAD PERIODS 
            var periodsDb = AppCache.Periods;

            var periodFirst = new Period
            {
                Id = -1,
                Name = "Select"
            };

            var prdList = periodsDb.Select(x => new PeriodModel(x)).ToList();
            prdList.Insert(0, new PeriodModel(periodFirst));
            // No Selected property is set for periods. ChoiceTimePeriod and SelectedPeriodDetail
            // stay as they were.
            Periods = new ObservableCollection<PeriodModel>(prdList);

            //LOAD TIMETABLE
            var ttDb = AppCache.TimeTables;
            TimeTablesTwo = new ObservableCollection<TimeTableModel>(ttDb.Select(x => new TimeTableModel(x)).ToList());

            //LOAD STREAMS 
            var streamsDb = AppCache.Streams;

            var streamFirst = new Streamm
            {
                Id = -1,
                StreamName = "Select"
            };

            var stmList = streamsDb.Select(x => new StreamModel(x)).ToList();
            stmList.Insert(0, new StreamModel(streamFirst));
            Streams_ = new ObservableCollection<StreamModel>(stmList);

            SelectedStream = Streams_.First();
            AddStream = Streams_.First();
        }

        /// <summary>
        /// Shows the first panel. Acolor and Bcolor, and Tcolorone and Tcolortwo, swap between
        /// DarkCyan and Transparent or White, and ToggleActivityVisibility sets the reverse.
        /// </summary>
        [RelayCommand]
        private void ToggleBooksVisibility()
        {
            Acolor = Brushes.Transparent;
            Tcolorone = Brushes.DarkCyan;

            Bcolor = Brushes.DarkCyan;
            Tcolortwo = Brushes.White;

            IsOneVisible = true;
            IsTwoVisible = false;
        }
        [RelayCommand]
        private void ToggleActivityVisibility()
        {
            Acolor = Brushes.DarkCyan;
            Tcolorone = Brushes.White;

            Bcolor = Brushes.Transparent;
            Tcolortwo = Brushes.DarkCyan;

            IsOneVisible = false;
            IsTwoVisible = true;
        }
        #endregion


        #region Courses 

        /// <summary>
        /// The two loads run one after the other. When several hooks fire together, each new call
        /// to LoadPeriodsAsync cancels the previous pending one.
        /// </summary>
        private async Task ReloadSchedulesAsync()
        {
            await LoadClassesAsync();
            await LoadPeriodsAsync();

        }

        /// <summary>
        /// For example, if AddSubject changes twice 100 ms apart, the second call cancels the first
        /// call's delay. The first call then throws OperationCanceledException, which is swallowed,
        /// and only the second call filters, after its own 300 ms.
        /// </summary>
        private async Task LoadCrsAsync()
        {
            _crsFilterCts?.Cancel();
            _crsFilterCts = new CancellationTokenSource();
            var token = _crsFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                IsFilterBusy = true;
                IsScreenBusy = false;

                // A null or 0 id applies no subject filter. The placeholder's -1 is neither, so it
                // is compared against SubjectId like any real id.
                int? selectedSubjectId = this.AddSubject?.Id;


                var cDb = AppCache.CourseUnits;
                token.ThrowIfCancellationRequested(); 

                // IsArchived is a string compared to "yes" without regard to case. A null value
                // counts as not archived, because null?.ToLower() is null and so differs from
                // "yes".
                var clsList = cDb.Where(b => (this.IncludeArchived || b.IsArchived?.ToLower() != "yes")
                                        && (selectedSubjectId == null || 
                                               selectedSubjectId== 0 ||
                                               b.SubjectId == selectedSubjectId))
                                    .Select(a => new CourseUnitModel(a)).ToList();


                token.ThrowIfCancellationRequested(); ;
                // Assigning a new collection raises one property change instead of one event per
                // item.
                CourseUnits = new(clsList);

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
            }

        }

        /// <summary>
        /// Works like LoadCrsAsync, with its own token source. It shares IsFilterBusy and
        /// IsScreenBusy with that method.
        /// </summary>
        private async Task LoadPeriodsAsync()
        {

            _prdFilterCts?.Cancel();
            _prdFilterCts = new CancellationTokenSource();
            var token = _prdFilterCts.Token;

            try
            {
                await Task.Delay(300, token);

                IsFilterBusy = true;
                IsScreenBusy = false;

                var prdDb = AppCache.Periods;
                token.ThrowIfCancellationRequested(); 


                // Unless IncludeArchived is set, periods whose IsArchived reads "yes" in any
                // casing are dropped. Null counts as active.
                var prdList = prdDb.Where(b => this.IncludeArchived || b.IsArchived?.ToLower() != "yes").Select(a => new PeriodModel(a)).ToList();

                token.ThrowIfCancellationRequested(); ;
                AllPeriods = new(prdList);


                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
            }
        }
        #endregion

        #region Schedules

        [ObservableProperty]
        private bool isScheduleFormVisible;

        #endregion
    }
}
