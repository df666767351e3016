/*
 * Backs a student detail screen: it holds observable lookup lists, per-student record lists, form
 * selections and busy or visibility flags that a view binds to. InitializeAsync records the chosen
 * student, runs InitializeOnceAsync on the first call or when forced, then starts the per-student
 * loaders together. Refresh clears both the local and AppCache initialized flags, so the next
 * InitializeAsync reloads shared data. Generated change hooks re-filter tuitions and classes when
 * form selections change, and keep the paid tuition amount within the selected tuition's total
 * while recomputing the balance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        /// <summary>
        /// Nothing is set up here, and the collection fields have no initializer, so they stay null
        /// until InitializeAsync and its loaders fill them.
        /// </summary>
        public StudentDetailPageModel() {}

        /// <summary>
        /// This is a plain public field, not an observable property, so changing it raises no
        /// change notification.
        /// </summary>
        public string _module = "Students Module";

        [ObservableProperty]
        private bool isActiveGuardian = true;

        [ObservableProperty]
        private string studentImageButtonText = "Select Image";

        [ObservableProperty]
        private Color studentImageButtonColor = Colors.Gray;

        /// <summary>
        /// The screen starts out marked busy.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        [ObservableProperty]
        private string classStatus = "Active";

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        /// <summary>
        /// Reads "No" only when IsCurrentGrade is false and "Yes" otherwise. Its change
        /// notification is raised by OnIsCurrentGradeChanged.
        /// </summary>
        public string IsCurrentGradeString => IsCurrentGrade == false ? "No" : "Yes";
        // ----------------- PROPERTIES -----------------
        [ObservableProperty]
        public partial ObservableCollection<StreamModel> Streams { get; set; }

        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> schoolYears;

        [ObservableProperty]
        private SchoolYearModel selectedYear;

        [ObservableProperty]
        private SchoolYearModel selectedAddFormYear;

        [ObservableProperty]
        private SchoolYearModel selectedTuitionAddFormYear;

        [ObservableProperty]
        private SchoolYearModel selectedClassAddFormYear;

        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> schoolTerms;

        [ObservableProperty]
        private SchoolTermModel selectedTerm;

        [ObservableProperty]
        private SchoolTermModel selectedAddFormTerm;

        [ObservableProperty]
        private SchoolTermModel selectedTuitionAddFormTerm;

        [ObservableProperty]
        private SchoolTermModel selectedClassAddFormTerm;

        [ObservableProperty]
        private ObservableCollection<TuitionModel> tuitions;

        [ObservableProperty]
        private TuitionModel selectedTuition;

        [ObservableProperty]
        private TuitionModel selectedAddFormTuition;

        [ObservableProperty]
        private TuitionModel selectedTuitionAddForm;


        [ObservableProperty]
        private ObservableCollection<YearLevelModel> yearLevels;

        [ObservableProperty]
        private ObservableCollection<YearLevelModel> allYearLevels;

        [ObservableProperty]
        private YearLevelModel selectedYearLevel;

        [ObservableProperty]
        private YearLevelModel selectedAddFormLevel;

        [ObservableProperty]
        private ObservableCollection<SchoolClassModel> schoolClasses;

        [ObservableProperty]
        private SchoolClassModel selectedSchoolClass;

        [ObservableProperty]
        private SchoolClassModel selectedAddFormSchoolClass;

        [ObservableProperty]
        private ObservableCollection<StudentClassModel> studentClasses;

        [ObservableProperty]
        private StudentClassModel selectedStudentClass;

        [ObservableProperty]
        private StudentClassModel selectedAddFormStudentClass;

        [ObservableProperty]
        private ObservableCollection<StudentTuitionModel> studentTuitions;


        [ObservableProperty]
        private ObservableCollection<StudentModel> students;

        [ObservableProperty]
        private ObservableCollection<StudentModel> allStudents;

        [ObservableProperty]
        private StudentModel selectedStudent;

        [ObservableProperty]
        private StudentModel selectedAddFormStudent;


        [ObservableProperty]
        private ObservableCollection<StudentGradeModel> studentGrades;

        /// <summary>
        /// Changing this grade runs OnSelectedTuitionAddFormGradeChanged, which re-filters the
        /// tuition list just as a year or term change does.
        /// </summary>
        [ObservableProperty]
        private StudentGradeModel selectedTuitionAddFormGrade;

        /// <summary>
        /// Although it holds a StudentGradeModel, this is the level picked in the class add form,
        /// and changing it re-filters school classes.
        /// </summary>
        [ObservableProperty]
        private StudentGradeModel selectedAddClassFormLevel;

        [ObservableProperty]
        private ObservableCollection<StudentResultModel> studentResults;

        [ObservableProperty]
        private ObservableCollection<StudentAttendanceModel> studentAttendances;

        [ObservableProperty]
        private ObservableCollection<ExitSlipModel> exitSlips;

        [ObservableProperty]
        private ObservableCollection<HealthcareModel> healthcares;

        [ObservableProperty]
        private ObservableCollection<StudentTransportModel> studentTransports;

        [ObservableProperty]
        private ObservableCollection<GuardianModel> guardians;

        [ObservableProperty]
        private ObservableCollection<ParentModel> parents;

        [ObservableProperty]
        private ParentModel selectedParent;

        [ObservableProperty]
        private ObservableCollection<GuardianTypeModel> guardianTypes;

        [ObservableProperty]
        private GuardianTypeModel selectedGtype;


        [ObservableProperty]
        private string studentImage;

        [ObservableProperty]
        private string firstName;

        [ObservableProperty]
        private string middleName;

        [ObservableProperty]
        private string lastName;

        [ObservableProperty]
        private string gender;

        [ObservableProperty]
        private string birthDate;

        [ObservableProperty]
        private string age;

        [ObservableProperty]
        private string idNumber;

        [ObservableProperty]
        private string phoneOne;

        [ObservableProperty]
        private string phoneTwo;

        [ObservableProperty]
        private string emailAddress;

        [ObservableProperty]
        private string homeAddress;

        // Filter properties
        [ObservableProperty]
        private bool includeWithBalance;

        [ObservableProperty]
        private bool includeArchived;

        // Current grade flag
        [ObservableProperty]
        private bool isCurrentGrade;

        // Visibility toggles for forms/updates
        [ObservableProperty]
        private bool isGradeFormVisible;

        [ObservableProperty]
        private bool isTuitionFormVisible;

        [ObservableProperty]
        private bool isClassFormVisible;

        [ObservableProperty]
        private bool isGuardianFormVisible;


        [ObservableProperty]
        private string searchText;


        /// <summary>
        /// Every assignment runs OnTuitionAmountPaidChanged, which may clamp this value and always
        /// rewrites TuitionAmountBal.
        /// </summary>
        [ObservableProperty]
        private int? tuitionAmountPaid;

        [ObservableProperty]
        private int? tuitionAmountBal;
        [ObservableProperty]
        private bool isFilterBusy = false;

        /// <summary>
        /// Gates InitializeOnceAsync: it is set after the first shared load and cleared only by
        /// Refresh.
        /// </summary>
        private bool _isInitialized;
        [ObservableProperty]
        private bool isAdditionsFormVisible = false;

        [ObservableProperty]
        private string message;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isRefreshBusy = false;


        [ObservableProperty]
        private bool isUpdatesFormVisible = false;

        [ObservableProperty]
        private bool isGradeUpdateFormVisible = false;

        [ObservableProperty]
        private bool isTuitionUpdateFormVisible = false;

        [ObservableProperty]
        private bool isClassUpdateFormVisible = false;

        [ObservableProperty]
        private bool isGuardianUpdateFormVisible = false;

        private CancellationTokenSource? _tutFilterCts;

        [ObservableProperty]
        private bool isStudentDetailsVisible;

        [ObservableProperty]
        private StudentGradeModel selectedDetailGrade;

        [ObservableProperty]
        private StudentTuitionModel selectedDetailTuition;

        [ObservableProperty]
        private StudentClassModel selectedDetailClass;

        [ObservableProperty]
        private GuardianModel selectedDetailGuardian;
        // ----------------- COMMANDS -----------------
        [RelayCommand]
        public async Task Refresh()
        {
            // Without a current student there is nothing to reload, and InitializeAsync needs one.
            if (SelectedStudent == null) return;
            // The refresh button is hidden and the spinner shown for the whole reload, then both
            // are restored at the end.
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false; // Force a reload
            AppCache.IsInitialized = false;
            // Reload all data for the selected student
            await CacheInitializer.InitializeAsync();
            // forceReload is false, but _isInitialized was just cleared, so InitializeOnceAsync
            // still runs and calls CacheInitializer a second time.
            await InitializeAsync(SelectedStudent, false);
            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        public async Task InitializeAsync(StudentModel student, bool forceReload = false)
        {
            try
            {
                // Each call waits half a second before it sets any selection or starts loading.
                await Task.Delay(500);
                // The same student becomes both the displayed record and the add-form default.
                SelectedStudent = student;
                SelectedAddFormStudent = student;
                // A later call for another student skips the shared load unless forceReload is
                // true or Refresh has cleared the flag.
                if (!_isInitialized || forceReload)
                {
                    await InitializeOnceAsync();      // Loads static/common data
                    _isInitialized = true;
                }

                // All nine per-student loaders start at once. WhenAll completes only when every
                // one has finished, and if any fails the await throws and the catch below handles
                // it.
                await Task.WhenAll(
                    GradesAsync(student),
                    TuitionsAsync(student),
                    ResultsAsync(student),
                    AttendanceAsync(student),
                    ExitSlipsAsync(student),
                    HealthcaresAsync(student),
                    GuardiansAsync(student),
                    StudentClsAsync(student),
                    StudentTransportAsync(student)
                        );

            }
            catch (Exception ex)
            {
                // The error is shown and the method returns normally, so callers such as Refresh
                // continue and restore their flags.
                MessageBox.Show($"An error occurred while initializing student data: {ex.Message}", "Initialization Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Clears the AppCache flag before calling CacheInitializer, then loads the data
        /// LoadCrucialAsync provides. A WhenAll over one task behaves like awaiting that task
        /// directly.
        /// </summary>
        private async Task InitializeOnceAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.WhenAll(
                    LoadCrucialAsync()
                );
        }

        /// <summary>
        /// The tuition list is re-filtered whenever the tuition form's year, term or grade changes.
        /// These calls are not awaited.
        /// </summary>
        partial void OnSelectedTuitionAddFormYearChanged(SchoolYearModel value)
        {
            FilterTuitionsAsync();
        }

        partial void OnSelectedTuitionAddFormTermChanged(SchoolTermModel value)
        {
            FilterTuitionsAsync();
        }

        /// <summary>
        /// Picking a tuition refreshes the amount fields through FilterTuitionsAmount rather than
        /// re-filtering the list.
        /// </summary>
        partial void OnSelectedTuitionAddFormChanged(TuitionModel value)
        {
            FilterTuitionsAmount();
        }

        partial void OnSelectedTuitionAddFormGradeChanged(StudentGradeModel value)
        {
            FilterTuitionsAsync();
        }
        partial void OnSelectedAddClassFormLevelChanged(StudentGradeModel value)
        {
            FilterSchoolClassesAsync();
        }

        /// <summary>
        /// IsCurrentGradeString is computed, so its change must be announced by hand whenever
        /// IsCurrentGrade changes.
        /// </summary>
        partial void OnIsCurrentGradeChanged(bool value)
        {
            OnPropertyChanged(nameof(IsCurrentGradeString));
        }

        partial void OnTuitionAmountPaidChanged(int? value)
        {
            // TotalAmount is a string. If no tuition is selected or the text is not a number,
            // TryParse leaves totalAmount at 0, so any positive payment is then clamped to 0. A
            // null payment counts as 0.
            int.TryParse(SelectedTuitionAddForm?.TotalAmount, out int totalAmount);
            // Example: total "5000" and paid 6000 takes this branch. Paid 1200 goes to the else
            // branch, where the balance becomes 3800.
            if ((value ?? 0) > totalAmount)
            {
                // This assignment re-enters the hook with 5000, which is not above the total, so
                // the inner call sets the balance to 0 before the next line sets it to 0 again.
                TuitionAmountPaid = totalAmount;
                TuitionAmountBal = 0;

                // Invoke runs the warning on the UI thread and waits for it, so this works even if
                // the property was set from another thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show($"Can’t pay more than {totalAmount}", "Oops", MessageBoxButton.OK, MessageBoxImage.Warning);
                });
            }
            else
            {
                // A null payment gives a balance equal to the full total.
                TuitionAmountBal = totalAmount - (value ?? 0);
            }
        }
    }
}
