/*
 * Wraps a SchoolScholarship entity as an observable UI model. Pass-through properties read and
 * write the entity's fields and raise change notifications. Generated properties hold view state
 * and edit-form text that live only on this model. The archive flag picks which of two controls is
 * visible.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class ScholarshipModel : ObservableObject
    {
        /// <summary>
        /// Every pass-through setter mutates this entity in place, so any other holder of the same
        /// instance sees the change.
        /// </summary>
        public SchoolScholarship Entity { get; }
        /// <summary>
        /// The toolkit's source generator turns each annotated field into a public property that
        /// raises PropertyChanged when its value changes.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool showDetails;

        [ObservableProperty]
        private bool showEditForm;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private string height = "46";
        /// <summary>
        /// These edit fields are independent of the entity; nothing in this class copies them into
        /// or out of it.
        /// </summary>
        [ObservableProperty]
        private string editTitle;

        [ObservableProperty]
        private string editAmount;

        [ObservableProperty]
        private string editElig;

        [ObservableProperty]
        private string editDeadline;

        [ObservableProperty]
        private string editDetails;

        [ObservableProperty]
        private string isEditing = "Visible";

        [ObservableProperty]
        private string isFormOn = "Collapsed";

        public ScholarshipModel(SchoolScholarship entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;
        /// <summary>
        /// The setter assigns the entity before notifying, so listeners read the new value;
        /// OnPropertyChanged takes the property name from the caller.
        /// </summary>
        public string Title
        {
            get => Entity.Title;
            set
            {
                Entity.Title = value;
                OnPropertyChanged();
            }
        }
        public string Details
        {
            get => Entity.ScholarshipDetails;
            set
            {
                Entity.ScholarshipDetails = value;
                OnPropertyChanged();
            }
        }
        public string Amount
        {
            get => Entity.Amount;
            set
            {
                Entity.Amount = value;
                OnPropertyChanged();
            }
        }
        public string Elig
        {
            get => Entity.EligibilityCreteria;
            set
            {
                Entity.EligibilityCreteria = value;
                OnPropertyChanged();
            }
        }
        public string Count
        {
            get => Entity.OnboardCount;
            set
            {
                Entity.OnboardCount = value;
                OnPropertyChanged();
            }
        }
        public string Deadline
        {
            get => Entity.Deadline;
            set
            {
                Entity.Deadline = value;
                OnPropertyChanged();
            }
        }
        public string IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged();
            }
        }
        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set
            {
                Entity.CreatedAt = value;
                OnPropertyChanged();
            }
        }
        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set
            {
                Entity.UpdatedAt = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The flag is lowercased, so "No" also matches. A null flag, or any value other than yes
        /// or no, collapses both this and ShowRecover. JsonIgnore keeps these derived values out of
        /// serialized output.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
