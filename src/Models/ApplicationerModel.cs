/*
 * Wraps one SchoolApplication record for a bound view and pairs pass-through properties with
 * screen state that lives only in this object. The pass-through properties, several with shortened
 * names, read and write the wrapped Entity and notify under their own name. Generated fields track
 * visibility, edit mode, row height and draft edit values without touching the entity. The archive
 * flag drives two derived visibility strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class ApplicationerModel : ObservableObject
    {
        public SchoolApplication Entity { get; }

        /// <summary>
        /// The CommunityToolkit source generator turns each marked field into a public property
        /// with change notification (isVisible becomes IsVisible), which is why the class must be
        /// partial.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool showDetails = false;

        [ObservableProperty]
        private bool showEditForm = false;

        [ObservableProperty]
        private bool isBusy = false;

        /// <summary>
        /// Visibility and height are stored as text such as "Visible", "Collapsed" and "46" rather
        /// than as booleans or numbers.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";

        [ObservableProperty]
        private string isFormOn = "Collapsed";

        [ObservableProperty]
        private string height = "46";

        /// <summary>
        /// These drafts are not linked to Entity, so setting them leaves Status, RvNotes and
        /// InterviewDate unchanged.
        /// </summary>
        [ObservableProperty]
        private string? editStatus;

        [ObservableProperty]
        private string? editNotes;

        [ObservableProperty]
        private string? editInterviewDate;

        public ApplicationerModel(SchoolApplication entity)
        {
            Entity = entity;
        }
        public int Id => Entity.Id;

        public string? AppNumber
        {
            get => Entity.ApplicationNumber;
            set { Entity.ApplicationNumber = value; OnPropertyChanged(); }
        }

        public string? ApName
        {
            get => Entity.ApplicantName!;
            set { Entity.ApplicantName = value; OnPropertyChanged(); }
        }


        public string? BDate
        {
            get => Entity.DateOfBirth;
            set { Entity.DateOfBirth = value; OnPropertyChanged(); }
        }

        public string? Gender
        {
            get => Entity.Gender;
            set { Entity.Gender = value; OnPropertyChanged(); }
        }
        public string? Email
        {
            get => Entity.Email;
            set { Entity.Email = value; OnPropertyChanged(); }
        }
        public string? Phone
        {
            get => Entity.Phone;
            set { Entity.Phone = value; OnPropertyChanged(); }
        }
        public string? Address
        {
            get => Entity.Address;
            set { Entity.Address = value; OnPropertyChanged(); }
        }

        // Guardian
        public string? GName
        {
            get => Entity.GuardianName;
            set { Entity.GuardianName = value; OnPropertyChanged(); }
        }
        public string? GPhone
        {
            get => Entity.GuardianPhone;
            set { Entity.GuardianPhone = value; OnPropertyChanged(); }
        }
        public string? GEmail
        {
            get => Entity.GuardianEmail;
            set { Entity.GuardianEmail = value; OnPropertyChanged(); }
        }

        public string? ApClass
        {
            get => Entity.ApplyingForClass;
            set { Entity.ApplyingForClass = value; OnPropertyChanged(); }
        }
        public string? PreviousSchool
        {
            get => Entity.PreviousSchool;
            set { Entity.PreviousSchool = value; OnPropertyChanged(); }
        }
        public string? LastReportCardURL
        {
            get => Entity.LastReportCardURL;
            set { Entity.LastReportCardURL = value; OnPropertyChanged(); }
        }
        public string? BCertURL
        {
            get => Entity.BirthCertificateURL;
            set { Entity.BirthCertificateURL = value; OnPropertyChanged(); }
        }
        public string? PassPhotoURL
        {
            get => Entity.PassportPhotoURL;
            set { Entity.PassportPhotoURL = value; OnPropertyChanged(); }
        }

        public string? RvNotes
        {
            get => Entity.ReviewNotes;
            set { Entity.ReviewNotes = value; OnPropertyChanged(); }
        }

        public string? InterviewDate
        {
            get => Entity.InterviewDate;
            set { Entity.InterviewDate = value; OnPropertyChanged(); }
        }

        public string Status
        {
            // The ! only silences the nullable warning, so a null Status in the entity is still
            // returned as null.
            get => Entity.Status!;
            set { Entity.Status = value; OnPropertyChanged(); }
        }

        public DateTime? CreatedAt
        {
            // CreatedAt and SubmittedAt both read and write Entity.SubmittedAt. Setting one
            // changes the other too, but only the property that was set sends a notification.
            get => Entity.SubmittedAt;
            set { Entity.SubmittedAt = value; OnPropertyChanged(); }
        }
        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set { Entity.UpdatedAt = value; OnPropertyChanged(); }
        }
        public string? IsArchived
        {
            get => Entity.IsArchived;
            // ShowBox and ShowRecover are computed from IsArchived, so they are notified here as
            // well, or their bindings would keep stale values.
            set { Entity.IsArchived = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowBox)); OnPropertyChanged(nameof(ShowRecover)); }
        }

        public DateTime? SubmittedAt
        {
            get => Entity.SubmittedAt;
            set { Entity.SubmittedAt = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The comparison ignores case: "No" shows the box, "YES" shows recover, and null or any
        /// other text collapses both. JsonIgnore keeps both derived strings out of System.Text.Json
        /// output.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

    }
}
