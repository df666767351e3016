/*
 * Wraps an Employee entity as a bindable WPF model. Each pass-through property reads and writes
 * the wrapped entity directly and raises its own change notification, so a bound edit changes the
 * entity at once. Toolkit-generated observable fields carry UI state such as visibility and busy
 * flags, plus a separate set of edit-form values that nothing in this class copies to or from the
 * entity. A few computed properties turn the archive flag and the photo path into values a view
 * can bind to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace SchoolUI.Models
{
    public partial class EmployeeModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a public IsVisible property from this field, and that property
        /// raises PropertyChanged. The item starts out visible.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool showDetails;

        [ObservableProperty]
        private bool showEditForm;

        /// <summary>
        /// Assigned only in the constructor. Every pass-through property dereferences it, so a null
        /// entity makes the first property access throw.
        /// </summary>
        public Employee Entity { get; }
        public EmployeeModel(Employee entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;

        /// <summary>
        /// This is a plain auto-property, so changing it raises no change notification.
        /// </summary>
        public bool IsPlaceholder { get; set; }

        public string Photo
        {
            get => Entity.Photo;
            set { Entity.Photo = value; OnPropertyChanged(nameof(Photo)); }
        }

        /// <summary>
        /// An empty or null Photo gives null. Otherwise Photo is appended directly after the
        /// _baseUrl setting with no separator, so for Photo "a.jpg" the setting must end in a slash
        /// itself. new Uri throws if the joined text is not a valid absolute URI. Setting Photo
        /// raises no notification for PhotoUri.
        /// </summary>
        public Uri PhotoUri
        {
            get
            {
                if (string.IsNullOrEmpty(Photo)) return null;
                return new Uri($"{Properties.Settings.Default._baseUrl}{Photo}");
            }
        }
        public string FirstName
        {
            get => Entity.FirstName;
            set { Entity.FirstName = value; OnPropertyChanged(nameof(FirstName)); }
        }

        public string MiddleName
        {
            get => Entity.MiddleName;
            set { Entity.MiddleName = value; OnPropertyChanged(nameof(MiddleName)); }
        }

        public string OtherName
        {
            get => Entity.OtherName;
            set { Entity.OtherName = value; OnPropertyChanged(nameof(OtherName)); }
        }

        public string LastName
        {
            get => Entity.LastName;
            set { Entity.LastName = value; OnPropertyChanged(nameof(LastName)); }
        }

        public string BirthDate
        {
            get => Entity.BirthDate;
            set { Entity.BirthDate = value; OnPropertyChanged(nameof(BirthDate)); }
        }

        public int? Age
        {
            get => Entity.Age;
            set
            {
                Entity.Age = value;
                OnPropertyChanged(nameof(Age));
            }
        }

        public string Gender
        {
            get => Entity.Gender;
            set { Entity.Gender = value; OnPropertyChanged(nameof(Gender)); }
        }

        public string IdNumber
        {
            get => Entity.IdNumber;
            set { Entity.IdNumber = value; OnPropertyChanged(nameof(IdNumber)); }
        }

        public string PhoneOne
        {
            get => Entity.PhoneOne;
            set { Entity.PhoneOne = value; OnPropertyChanged(nameof(PhoneOne)); }
        }

        public string PhoneTwo
        {
            get => Entity.PhoneTwo;
            set { Entity.PhoneTwo = value; OnPropertyChanged(nameof(PhoneTwo)); }
        }

        public string Email
        {
            get => Entity.Email;
            set { Entity.Email = value; OnPropertyChanged(nameof(Email)); }
        }

        public string Home
        {
            get => Entity.Home;
            set { Entity.Home = value; OnPropertyChanged(nameof(Home)); }
        }

        public string Names
        {
            get => Entity.Names;
            set { Entity.Names = value; OnPropertyChanged(nameof(Names)); }
        }

        public string Status
        {
            get => Entity.Status;
            set { Entity.Status = value; OnPropertyChanged(nameof(Status)); }
        }

        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); }
        }

        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); }
        }

        /// <summary>
        /// The setter raises a notification for IsArchived only. Bindings to ShowBox and
        /// ShowRecover are not told when this value changes.
        /// </summary>
        public string IsArchived
        {
            get => Entity.IsArchived;
            set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); }
        }

        /// <summary>
        /// The check is case-insensitive through ToLower, so "No" gives "Visible". A null
        /// IsArchived gives "Collapsed", because null?.ToLower() is null and not "no". Any value
        /// other than yes or no collapses both this and ShowRecover. JsonIgnore keeps the value out
        /// of System.Text.Json output.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

        //edit _____________________________________
        [ObservableProperty]
        private string editImage;

        [ObservableProperty]
        private string editImageButtonText = "Update/Add Profile Pic";

        /// <summary>
        /// This is a nullable WPF color that starts as gray, so a binding can also be given null.
        /// </summary>
        [ObservableProperty]
        Nullable<System.Windows.Media.Color> editImageButtonColor = System.Windows.Media.Colors.Gray;

        /// <summary>
        /// These edit values are independent of the wrapped entity. Writing them never changes
        /// Entity, and nothing here loads them from it.
        /// </summary>
        [ObservableProperty] private string editFirstName;
        [ObservableProperty] private string editMiddleName;
        [ObservableProperty] private string editOtherName;
        [ObservableProperty] private string editLastName;
        [ObservableProperty] private string editGender;
        [ObservableProperty] private string editBirthDate;
        [ObservableProperty] private int? editAge;
        [ObservableProperty] private string editIdNumber;
        [ObservableProperty] private string editPhoneOne;
        [ObservableProperty] private string editPhoneTwo;
        [ObservableProperty] private string editEmailAddress;
        [ObservableProperty] private string editHomeAddress;
        /// <summary>
        /// Station, department and position selections come in three slots each. Every slot has its
        /// own generated property and change notification.
        /// </summary>
        [ObservableProperty] private EmployeeStationModel selectedEditStation;
        [ObservableProperty] private int? editStationId;
        [ObservableProperty] private DepartmentModel editSelectedAddFormDepartment;
        [ObservableProperty] private DepartmentModel editSelectedAddFormDepartmentTwo;
        [ObservableProperty] private DepartmentModel editSelectedAddFormDepartmentThree;

        /// <summary>
        /// Salaries are stored as text, so any numeric parsing or validation must happen outside
        /// this class.
        /// </summary>
        [ObservableProperty] public string editSalary;
        [ObservableProperty] private int? editStationIdTwo;

        [ObservableProperty] public string editSalaryTwo;
        [ObservableProperty] public string editSalaryThree;
        [ObservableProperty] private PositionModel editSelectedAddFormPosition;
        [ObservableProperty] private PositionModel editSelectedAddFormPositionTwo;
        [ObservableProperty] private PositionModel editSelectedAddFormPositionThree;

        [ObservableProperty] private int? editStationIdThree;
        /// <summary>
        /// The position area starts visible and not busy.
        /// </summary>
        [ObservableProperty] private bool isPositionVisible = true;

        [ObservableProperty] private bool isPositionBusy;
        [ObservableProperty] private bool isOne;
        [ObservableProperty] private bool isTwo;
        [ObservableProperty] private bool isThree;

        [ObservableProperty] private string editEmployeeImage;
        [ObservableProperty] private string editPreviewSource;

        /// <summary>
        /// Capture starts enabled and retake disabled. Nothing in this class switches them.
        /// </summary>
        [ObservableProperty] private bool editCanCapture = true;

        [ObservableProperty] private bool editCanRetake;

        /// <summary>
        /// These hold WPF Visibility names as strings, so a binding can convert them. The edit view
        /// starts visible and the form collapsed.
        /// </summary>
        [ObservableProperty] private string isEditing = "Visible";
        [ObservableProperty] private string isFormOn = "Collapsed";

        [ObservableProperty] private string editDetails;

        [ObservableProperty] private string editUploadBtnText = "Update Photo";




    }
}
