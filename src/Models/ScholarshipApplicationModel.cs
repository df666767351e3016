/*
 * Presents a ScholarshipApplication to the view: each mirrored property reads the wrapped entity
 * and writes back into it, raising PropertyChanged under its own name after every set. Several
 * names differ from the entity's, so the document links are reached through shorter names such as
 * Photo, Bcert or FinancialReport. Generated [ObservableProperty] members add view state for
 * visibility, row height, detail and edit panels, a busy flag, and pending status and notes edits
 * that stay off the entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class ScholarshipApplicationModel : ObservableObject
    {
        /// <summary>
        /// Holds the entity by reference; no copy is made, so edits through the model change that
        /// instance.
        /// </summary>
        public ScholarshipApplicationModel(ScholarshipApplication entity)
        {
            Entity = entity;
        }

        public ScholarshipApplication Entity { get; }

        /// <summary>
        /// Numeric key, read-only through the model.
        /// </summary>
        public int Id => Entity.Id;

        // --- Bindable Properties Mapping ---

        public string ApplicationId
        {
            // Reads and writes RecordIdNumber, not Id.
            get => Entity.RecordIdNumber;
            // Each setter writes first, then notifies, so a handler reading ApplicationId sees the
            // new value; the caller-name overload supplies "ApplicationId" as the event name.
            set { Entity.RecordIdNumber = value; OnPropertyChanged(); }
        }

        public int? ScholarshipId
        {
            get => Entity.ScholarshipId;
            set { Entity.ScholarshipId = value; OnPropertyChanged(); }
        }

        public string? ScholarshipName
        {
            get => Entity.ScholarshipName;
            set { Entity.ScholarshipName = value; OnPropertyChanged(); }
        }

        public string ApplicantNames
        {
            get => Entity.ApplicantNames;
            set { Entity.ApplicantNames = value; OnPropertyChanged(); }
        }

        public string ApplicantEmail
        {
            get => Entity.ApplicantEmail;
            set { Entity.ApplicantEmail = value; OnPropertyChanged(); }
        }

        public string PhoneNumber
        {
            get => Entity.PhoneNumber;
            set { Entity.PhoneNumber = value; OnPropertyChanged(); }
        }

        public string BirthDate
        {
            get => Entity.BirthDate;
            set { Entity.BirthDate = value; OnPropertyChanged(); }
        }

        public string CurrentSchool
        {
            get => Entity.CurrentSchool;
            set { Entity.CurrentSchool = value; OnPropertyChanged(); }
        }

        public string ApplicantGrade
        {
            get => Entity.ApplicantGrade;
            set { Entity.ApplicantGrade = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Named Achievements but holds AchievementsUrl, a link rather than text; the document
        /// properties below follow the same pattern.
        /// </summary>
        public string? Achievements 
        {
            get => Entity.AchievementsUrl;
            set { Entity.AchievementsUrl = value; OnPropertyChanged(); }
        }

        public string? Essay
        {
            get => Entity.EssayUrl;
            set { Entity.EssayUrl = value; OnPropertyChanged(); }
        }

        public string? Photo
        {
            get => Entity.PassportPhotoUrl;
            set { Entity.PassportPhotoUrl = value; OnPropertyChanged(); }
        }
        
        public string? NationalId
        {
            get => Entity.NationalIdUrl;
            set { Entity.NationalIdUrl = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Bcert maps to BirthCertificateUrl.
        /// </summary>
        public string? Bcert
        {
            get => Entity.BirthCertificateUrl;
            set { Entity.BirthCertificateUrl = value; OnPropertyChanged(); }
        }

        public string? ParentNationalId
        {
            get => Entity.ParentNationalIdUrl;
            set { Entity.ParentNationalIdUrl = value; OnPropertyChanged(); }
        }

        public string? Transcript
        {
            get => Entity.TranscriptUrl;
            set { Entity.TranscriptUrl = value; OnPropertyChanged(); }
        }


        public string? ReportCard
        {
            get => Entity.ReportCardUrl;
            set { Entity.ReportCardUrl = value; OnPropertyChanged(); }
        }

        public string? AdmissionLetter
        {
            get => Entity.AdmissionLetterUrl;
            set { Entity.AdmissionLetterUrl = value; OnPropertyChanged(); }
        }
        public string? SchoolIdCard
        {
            get => Entity.SchoolIdCardUrl;
            set { Entity.SchoolIdCardUrl = value; OnPropertyChanged(); }
        }
        public string? RecommendationLetter
        {
            get => Entity.RecommendationLetterUrl;
            set { Entity.RecommendationLetterUrl = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// FinancialReport reads and writes FinancialProofUrl.
        /// </summary>
        public string? FinancialReport
        {
            get => Entity.FinancialProofUrl;
            set { Entity.FinancialProofUrl = value; OnPropertyChanged(); }
        }
        public string? MedicalReport
        {
            get => Entity.MedicalReportUrl; 
            set { Entity.MedicalReportUrl = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Status is read straight from the entity; EditStatus below holds a pending value without
        /// touching it.
        /// </summary>
        public string Status
        {
            get => Entity.Status;
            set { Entity.Status = value; OnPropertyChanged(); }
        }

        public string? Notes
        {
            get => Entity.Notes;
            set { Entity.Notes = value; OnPropertyChanged(); }
        }

        public string? IsArchived
        {
            get => Entity.IsArchived;
            set { Entity.IsArchived = value; OnPropertyChanged(); }
        }

        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set { Entity.CreatedAt = value; OnPropertyChanged(); }
        }

        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set { Entity.UpdatedAt = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Computed on every read: only "no", compared after ToLower, gives "Visible"; null or
        /// other text gives "Collapsed". It raises no change event of its own, unlike IsArchived.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        /// <summary>
        /// Shown only for "yes", so ShowBox and ShowRecover are never both "Visible".
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

        [ObservableProperty] private bool isVisible = true;
        /// <summary>
        /// Row height kept as the string "46" for binding.
        /// </summary>
        [ObservableProperty] private string height = "46";

        [ObservableProperty] private bool showDetails;
        [ObservableProperty] private bool showEditForm;
        [ObservableProperty] private string isEditing = "Visible";
        /// <summary>
        /// Visibility as strings: the editing view starts shown and the form hidden.
        /// </summary>
        [ObservableProperty] private string isFormOn = "Collapsed";

        [ObservableProperty] private bool isBusy;

        // Bindable edit properties
        [ObservableProperty] private string? editStatus;
        /// <summary>
        /// EditStatus and EditNotes start null and are separate from Status and Notes; setting them
        /// alters nothing on Entity.
        /// </summary>
        [ObservableProperty] private string? editNotes;
        
    }
}
