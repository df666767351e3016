/*
 * Wraps a Parent entity as an observable view model for WPF binding. The hand-written properties
 * read and write straight through to the wrapped entity and raise PropertyChanged after each
 * write, so the entity is the only store for record data. The [ObservableProperty] fields hold
 * separate UI state and edit-form values, which the toolkit source generator turns into notifying
 * properties. Nothing here links those fields to the entity, so edit values reach it only when
 * other code copies them across. Derived properties (PhotoUri, ShowBox, ShowRecover) keep no state
 * of their own and are re-announced from the setters they depend on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace SchoolUI.Models
{
    public partial class ParentModel : ObservableObject
    {
        /// <summary>
        /// Each [ObservableProperty] field becomes a generated public property with a capitalised
        /// name (isVisible becomes IsVisible) that raises change notification. Bind to and assign
        /// the generated property, because writing the field directly skips the notification.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;
        [ObservableProperty]
        private bool isBusy;
        [ObservableProperty]
        private bool showDetails;
        [ObservableProperty]
        private bool showEditForm = false;

        /// <summary>
        /// The Edit* values are a scratch copy for the edit form and start as null; the null! only
        /// silences nullable warnings. Nothing in this class fills them from Entity or writes them
        /// back.
        /// </summary>
        [ObservableProperty]
        private string editImage = null!;
        [ObservableProperty]
        private string editImageButtonText = "Update/Add Profile Pic";
        [ObservableProperty]
        private Color? editImageButtonColor = Colors.Gray;
        [ObservableProperty]
        private string editFirstName = null!;
        [ObservableProperty]
        private string editMiddleName = null!;
        [ObservableProperty]
        private string editOtherName = null!;
        [ObservableProperty]
        private string editLastName = null!;
        [ObservableProperty]
        private string editGender = null!;
        [ObservableProperty]
        private string editBirthDate = null!;
        [ObservableProperty]
        private int? editAge = null!;
        [ObservableProperty]
        private string editIdNumber = null!;
        [ObservableProperty]
        private string editPhoneOne = null!;
        [ObservableProperty]
        private string editPhoneTwo = null!;
        [ObservableProperty]
        private string editEmailAddress = null!;
        [ObservableProperty]
        private string editHomeAddress = null!;
        /// <summary>
        /// These hold visibility names as strings rather than a Visibility value, with the first
        /// starting shown and the second starting hidden.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";
        [ObservableProperty]
        private string isFormOn = "Collapsed";
        [ObservableProperty]
        private string editParentImage = null!;
        [ObservableProperty]
        private string editPreviewSource = null!;
        [ObservableProperty]
        private string editUploadBtnText = "Update Photo";
        [ObservableProperty]
        private string editDetails = null!;

        /// <summary>
        /// Entity is set once in the constructor and never replaced, so every wrapper property
        /// below reads and writes the same Parent instance. Other holders of that instance see
        /// these writes, but their own changes raise no notification through this model.
        /// </summary>
        public Parent Entity { get; }

        public ParentModel(Parent entity)
        {
            Entity = entity;
        }

        // Expose all necessary properties for the UI binding
        public int Id => Entity.Id;
        /// <summary>
        /// This is a plain auto-property with no change notification, so changing it after binding
        /// does not refresh the UI.
        /// </summary>
        public bool IsPlaceholder { get; set; } = false;
        public string Photo
        {
            get => Entity.Photo;
            // PhotoUri is computed from Photo, so the setter announces both. Without the second
            // call, an image bound to PhotoUri would keep showing the old picture.
            set { Entity.Photo = value; OnPropertyChanged(nameof(Photo)); OnPropertyChanged(nameof(PhotoUri)); }
        }

        /// <summary>
        /// Joins the base-URL setting and Photo by plain concatenation with no separator inserted,
        /// so one of them must carry the slash. An empty or null Photo yields null instead of a
        /// Uri, and a new Uri is built on every read.
        /// </summary>
        public Uri PhotoUri => string.IsNullOrEmpty(Photo) ? null : new Uri($"{Properties.Settings.Default._baseUrl}{Photo}");

        public string FirstName
        {
            get => Entity.FirstName;
            // Each setter writes to the entity first and then notifies, so a binding that re-reads
            // on notification sees the new value. The notification fires even when the value is
            // unchanged.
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

        /// <summary>
        /// Names is stored separately from the name parts, so setting FirstName, MiddleName or
        /// LastName does not update it.
        /// </summary>
        public string Names
        {
            get => Entity.Names;
            set { Entity.Names = value; OnPropertyChanged(nameof(Names)); }
        }

        public string BirthDate
        {
            get => Entity.BirthDate;
            set { Entity.BirthDate = value; OnPropertyChanged(nameof(BirthDate)); }
        }

        public int? Age
        {
            get => Entity.Age;
            set { Entity.Age = value; OnPropertyChanged(nameof(Age)); }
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

        public string Status
        {
            get => Entity.Status;
            set { Entity.Status = value; OnPropertyChanged(nameof(Status)); }
        }

        public string HasStudentsInGrades
        {
            get => Entity.HasStudentsInGrades;
            set { Entity.HasStudentsInGrades = value; OnPropertyChanged(nameof(HasStudentsInGrades)); }
        }

        public int? StudentsCount
        {
            get => Entity.StudentsCount;
            set { Entity.StudentsCount = value; OnPropertyChanged(nameof(StudentsCount)); }
        }

        public string StudentsNames
        {
            get => Entity.StudentsNames;
            set { Entity.StudentsNames = value; OnPropertyChanged(nameof(StudentsNames)); }
        }

        public string StudentsInfo
        {
            get => Entity.StudentsInfo;
            set { Entity.StudentsInfo = value; OnPropertyChanged(nameof(StudentsInfo)); }
        }

        public decimal? TotalBalances
        {
            get => Entity.TotalBalances;
            set { Entity.TotalBalances = value; OnPropertyChanged(nameof(TotalBalances)); }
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

        public string IsArchived
        {
            get => Entity.IsArchived;
            // ShowBox and ShowRecover are derived from IsArchived, so both are re-announced here.
            set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); OnPropertyChanged(nameof(ShowBox)); OnPropertyChanged(nameof(ShowRecover)); }
        }

        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
