/*
 * Wraps a Period entity for binding. Name, Start, End, IsArchived and the timestamps write
 * straight to the entity and raise their own change notification. Generated properties carry row
 * view state and the draft values EditName, EditStart and EditEnd, which stay off the entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public partial class PeriodModel(Period entity) : ObservableObject
    {
        public Period Entity { get; } = entity;
      
        public int Id => Entity.Id;

        public string? Name
        {
            get => Entity.Name;
            set
            {
                Entity.Name = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Start and End expose the entity's StartTime and EndTime strings under shorter names. The
        /// text is stored as given, with no parsing or ordering check.
        /// </summary>
        public string? Start
        {
            get => Entity.StartTime;
            set
            {
                Entity.StartTime = value;
                OnPropertyChanged();
            }
        }
        public string? End
        {
            get => Entity.EndTime;
            set
            {
                Entity.EndTime = value;
                OnPropertyChanged();
            }
        }

        public string? IsArchived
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

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private string isEditing = "Visible";

        [ObservableProperty]
        private string isFormOn = "Collapsed";

        [ObservableProperty]
        private bool showEditForm;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// These drafts are kept apart from Name, Start and End, and nothing here writes them back
        /// to the entity.
        /// </summary>
        [ObservableProperty]
        private string? editName;

        [ObservableProperty]
        private string? editStart;

        [ObservableProperty]
        private string? editEnd;

        /// <summary>
        /// Computed on each read from IsArchived, ignoring case. "No" makes ShowBox Visible and
        /// "Yes" makes ShowRecover Visible, while null or any other text collapses both.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
