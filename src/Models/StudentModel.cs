/*
 * Wraps one Student entity as an observable object that WPF views can bind to. Most hand-written
 * properties read and write straight through to Entity and raise change notifications, so edits
 * made through the UI land on the entity at once. The attributed fields become generated
 * properties that hold only UI state, such as edit-form buffers, visibility flags and report
 * figures. Nothing in this class copies those values to or from Entity. A few read-only properties
 * are derived from entity values, such as the admission number, the formatted balance and the
 * archive visibility strings, and the setters they depend on raise notifications for them.
 */
using SchoolUI.Data.Entities;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace SchoolUI.Models
{
    public partial class StudentModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// The backing entity is set once, in the constructor, and never replaced. Every
        /// pass-through property dereferences it, so a null entity makes the first such access
        /// throw a NullReferenceException.
        /// </summary>
        public Student Entity { get; }

        /// <summary>
        /// The toolkit generates a public property from each attributed field by capitalising its
        /// first letter, so isSelected becomes IsSelected. The class must stay partial for that.
        /// Generated setters raise notifications only when the new value differs. Selection and
        /// visibility both start as true.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private bool isSelected = true;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private bool isVisible = true;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private bool isBusy;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private bool showDetails;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private bool showEditForm;
        /// <summary>
        /// These two flags hold WPF Visibility names as strings rather than the enum, starting as
        /// "Visible" and "Collapsed", so a binding can consume them directly.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string isEditing = "Visible";
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string isFormOn = "Collapsed";
        /// <summary>
        /// The mark and result collections start as null. Whoever fills the model must assign them
        /// before a view enumerates them.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private ObservableCollection<StudentCourseUnitMarkModel> courseUnitMarks;

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private ObservableCollection<StudentResultModel> subjectResults;

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? score;

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string grading;

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? performance;

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? effort;

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? behavior;

        /// <summary>
        /// The Edit* fields are a separate buffer for the edit form. Changing them does not change
        /// Entity or the pass-through properties below, and no code in this class copies values
        /// between the two.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editFirstName;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editMiddleName;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editLastName;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editOtherName;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editGender;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editBirthDate;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? editAge;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editIdNumber;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editPhoneOne;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editPhoneTwo;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editEmailAddress;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editHomeAddress;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editStatus;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private SchoolYearModel editYear;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private SchoolTermModel editTerm;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private StreamModel editStream;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editStudentImage;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editPreviewSource;
        /// <summary>
        /// Camera and upload state for the edit form's photo: capture is allowed at first, retake
        /// is not, and the button starts with the text "Update Photo".
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private bool editCanCapture = true;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private bool editCanRetake;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string editUploadBtnText = "Update Photo";
        /// <summary>
        /// Report-card status text starts as "Confirmed" and "PASS" until something else assigns
        /// it.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string graduationStatus = "Confirmed";
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string honorsStatus = "PASS";
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string remarks;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string currentYearPerf;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string previousYearPerf;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string yearPerfGrowth;
        /// <summary>
        /// Each growth or classification brush starts as Gray. These brushes and the text figures
        /// beside them are only stored here; no code in this class computes them.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private Brush yearPerformanceGrowthColor = Brushes.Gray;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string currentTermPerf;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string previousTermPerf;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string termPerfGrowth;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private Brush termPerformanceGrowthColor = Brushes.Gray;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string overallPerformance;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string gpa;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string overallGrade;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string classification;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private Brush classificationColor = Brushes.Gray;
        /// <summary>
        /// These totals are plain ints, so they read 0 until assigned, unlike the nullable score
        /// fields, which read null.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int totalSubjects;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int totalScore;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int totalMaxScore;

        /// <summary>
        /// These generated properties, such as CurrentYearAttendance, are a different store from
        /// the entity-backed CurrentYearAtttendance further down. The names differ by one letter,
        /// so a binding to the wrong one silently shows the other value.
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string currentYearAttendance;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string previousYearAttendance;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string yearAttendanceGrowth;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private Brush yearAttendanceGrowthColor = Brushes.Gray;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string currentTermAttendance;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string previousTermAttendance;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private string termAttendanceGrowth;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private Brush termAttendanceGrowthColor = Brushes.Gray;

        /// <summary>
        /// These two fields have no access modifier, so they are private by default and still
        /// generate properties. Both start as "N/A".
        /// </summary>
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        string studentHouse = "N/A";
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        string classTeacher = "N/A";

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? totalExpectedSubjectsScore;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? totalStudentSubjectsScore;
        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private double? overallScorePercentage;

        [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
        private int? studentPosition;

        /// <summary>
        /// The constructor only stores the entity. All other state starts at the field initialisers
        /// above.
        /// </summary>
        public StudentModel(Student entity)
        {
            Entity = entity;
        }

        /// <summary>
        /// Id is read-only here because it is the entity key. AdmissionNumber also reads it.
        /// </summary>
        public int Id => Entity.Id;

        /// <summary>
        /// Hand-written setters like this one write to Entity and raise PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public int? YearId
        {
            get => Entity.AcademicYearId;
            set { Entity.AcademicYearId = value; OnPropertyChanged(); }
        }

        public string Year
        {
            get => Entity.RegistrationYear;
            set { Entity.RegistrationYear = value; OnPropertyChanged(); }
        }

        public int? TermId
        {
            get => Entity.AcademicTermId;
            set { Entity.AcademicTermId = value; OnPropertyChanged(); }
        }

        public int? TermNumber
        {
            get => Entity.RegistrationTerm;
            set { Entity.RegistrationTerm = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Each name-part setter also raises a notification for Names. Names itself only reads
        /// Entity.Names, so bound views re-read whatever that stored value is.
        /// </summary>
        public string FirstName
        {
            get => Entity.FirstName;
            set { Entity.FirstName = value; OnPropertyChanged(); OnPropertyChanged(nameof(Names)); }
        }

        public string MiddleName
        {
            get => Entity.MiddleName;
            set { Entity.MiddleName = value; OnPropertyChanged(); OnPropertyChanged(nameof(Names)); }
        }

        public string LastName
        {
            get => Entity.LastName;
            set { Entity.LastName = value; OnPropertyChanged(); OnPropertyChanged(nameof(Names)); }
        }

        public string OtherName
        {
            get => Entity.OtherName;
            set { Entity.OtherName = value; OnPropertyChanged(); OnPropertyChanged(nameof(Names)); }
        }

        public string Gender
        {
            get => Entity.Gender;
            set { Entity.Gender = value; OnPropertyChanged(); }
        }

        public string DateOfBirth
        {
            get => Entity.DateOfBirth;
            set { Entity.DateOfBirth = value; OnPropertyChanged(); }
        }

        public int? Age
        {
            get => Entity.Age;
            set { Entity.Age = value; OnPropertyChanged(); }
        }

        public string IdNumber
        {
            get => Entity.IdNumber;
            set { Entity.IdNumber = value; OnPropertyChanged(); }
        }

        public string HomeAddress
        {
            get => Entity.HomeAddress;
            set { Entity.HomeAddress = value; OnPropertyChanged(); }
        }

        public string EmergencyEmailAddress
        {
            get => Entity.EmergencyEmailAddress;
            set { Entity.EmergencyEmailAddress = value; OnPropertyChanged(); }
        }

        public string EmergencyPhoneNumberOne
        {
            get => Entity.EmergencyPhoneNumberOne;
            set { Entity.EmergencyPhoneNumberOne = value; OnPropertyChanged(); }
        }

        public string EmergencyPhoneNumberTwo
        {
            get => Entity.EmergencyPhoneNumberTwo;
            set { Entity.EmergencyPhoneNumberTwo = value; OnPropertyChanged(); }
        }

        public string Status
        {
            get => Entity.Status;
            set { Entity.Status = value; OnPropertyChanged(); }
        }

        public string CurrentGrade
        {
            get => Entity.CurrentGrade;
            set { Entity.CurrentGrade = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Setting HasBalance also raises a notification for FormattedBalance, so a view bound to
        /// it refreshes.
        /// </summary>
        public string HasBalance
        {
            get => Entity.HasBalance;
            set { Entity.HasBalance = value; OnPropertyChanged(); OnPropertyChanged(nameof(FormattedBalance)); }
        }

        public decimal? TotalBalanceDue
        {
            get => Entity.TotalBalanceDue;
            set { Entity.TotalBalanceDue = value; OnPropertyChanged(); OnPropertyChanged(nameof(FormattedBalance)); }
        }

        /// <summary>
        /// A null balance shows as "0". Otherwise N0 rounds to a whole number with group separators
        /// from the current culture, so 12345.6 shows as 12,346 where the comma is the separator.
        /// </summary>
        public string FormattedBalance => TotalBalanceDue == null ? "0" : $"{TotalBalanceDue:N0}";

        public string Photo
        {
            get => Entity.PhotoPath;
            set { Entity.PhotoPath = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// PhotoUri is rebuilt on every read. It is null when no photo path is set.
        /// </summary>
        public Uri PhotoUri
        {
            get
            {
                if (string.IsNullOrEmpty(Photo)) return null;
                // The base URL and the path are joined with no separator added, so one of them
                // must supply the slash. If the joined text is not an absolute URI, the Uri
                // constructor throws a UriFormatException.
                return new Uri(Properties.Settings.Default._baseUrl + Photo);
            }
        }

        /// <summary>
        /// The archive flag is stored as text. ShowBox and ShowRecover below compare it without
        /// regard to case.
        /// </summary>
        public string IsArchived
        {
            get => Entity.IsDeleted;
            set
            {
                Entity.IsDeleted = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowBox));  // <-- Update binding when changed
                OnPropertyChanged(nameof(ShowRecover));  // <-- Update binding when changed
            }
        }

        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set { Entity.CreatedAt = value; OnPropertyChanged(); OnPropertyChanged(nameof(AdmissionNumber)); }
        }

        /// <summary>
        /// The admission number is derived from the creation time, formatted as date then time,
        /// plus Id. It has the shape ADM-yyyyMMdd-HHmmss-Id and is null while CreatedAt is null.
        /// The CreatedAt setter raises its notification.
        /// </summary>
        public string AdmissionNumber =>
            CreatedAt is null
                ? null
                : $"ADM-{CreatedAt:yyyyMMdd-HHmmss}-{Entity.Id}";

        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set { Entity.UpdatedAt = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// These entity-backed statistics are strings, so any formatting such as a percent sign
        /// comes from whoever sets the entity value.
        /// </summary>
        public string CurrentYearAtttendance
        {
            get => Entity.CurrentYearAtttendance;
            set { Entity.CurrentYearAtttendance = value; OnPropertyChanged(); }
        }

        public string CurrentTermAtttendance
        {
            get => Entity.CurrentTermAtttendance;
            set { Entity.CurrentTermAtttendance = value; OnPropertyChanged(); }
        }

        public string CurrentYearExamAverage
        {
            get => Entity.CurrentYearExamAverage;
            set { Entity.CurrentYearExamAverage = value; OnPropertyChanged(); }
        }

        public string CurrentTermExamAverage
        {
            get => Entity.CurrentTermExamAverage;
            set { Entity.CurrentTermExamAverage = value; OnPropertyChanged(); }
        }

        public string AttendanceGrowthYear
        {
            get => Entity.AttendanceGrowthYear;
            set { Entity.AttendanceGrowthYear = value; OnPropertyChanged(); }
        }

        public string AttendanceGrowthTerm
        {
            get => Entity.AttendanceGrowthTerm;
            set { Entity.AttendanceGrowthTerm = value; OnPropertyChanged(); }
        }

        public string PerformanceGrowthYear
        {
            get => Entity.PerformanceGrowthYear;
            set { Entity.PerformanceGrowthYear = value; OnPropertyChanged(); }
        }

        public string PerformanceGrowthTerm
        {
            get => Entity.PerformanceGrowthTerm;
            set { Entity.PerformanceGrowthTerm = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Assigning Names writes the combined name directly. It does not change the individual
        /// name parts.
        /// </summary>
        public string Names
        {
            get => Entity.Names;
            set { Entity.Names = value; OnPropertyChanged(); }
        }

        public int? StreamId
        {
            get => Entity.StreamId;
            set { Entity.StreamId = value; OnPropertyChanged(); }
        }

        public string StreamName
        {
            get => Entity.StreamName;
            set { Entity.StreamName = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Only "no" in any case shows the box, and only "yes" shows the recover control. A null
        /// flag or any other text collapses both.
        /// </summary>
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
        /// <summary>
        /// Archived is true only for "yes". Null, "no" and any other text give false.
        /// </summary>
        public bool Archived => IsArchived?.ToLower() == "yes";
    }
}
