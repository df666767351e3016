/*
 * Wraps a CourseUnit entity for WPF-style data binding. Passthrough properties read and write the
 * entity directly and raise change notifications. Generated observable fields hold UI-only state
 * such as busy, selection, visibility, score and draft edit values, none of which touch the
 * entity. The IsArchived setter also notifies ShowBox and ShowRecover, which turn its text into
 * visibility strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using System;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class CourseUnitModel : ObservableObject
    {
        // 🔥 Parent Entity
        public CourseUnit Entity { get; }
        [ObservableProperty] private bool showEditForm;
        // 🔥 Optional UI-only properties
        [ObservableProperty] private bool isBusy;

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private int? score;

        /// <summary>
        /// Draft values for an edit form live apart from Entity, so changing them leaves the entity
        /// unchanged; nothing in this class copies them across.
        /// </summary>
        [ObservableProperty] SubjectModel editSubject;
        [ObservableProperty] string editName;
        [ObservableProperty] string editCode;
        [ObservableProperty] string editDescription;
        [ObservableProperty] string editCreditUnits;
        [ObservableProperty] bool editActive;
        [ObservableProperty] private bool isSelected;
        [ObservableProperty] private bool isEditSelected;
        public CourseUnitModel(CourseUnit entity)
        {
            // Entity is set once here and every passthrough property reads and writes this same
            // object, so any other holder of the entity sees the changes.
            Entity = entity;
        }

        // 🔥 Passthrough Properties
        public int Id => Entity.Id;

        /// <summary>
        /// Unlike the generated properties, which skip notification when the new value equals the
        /// old, these setters always raise PropertyChanged.
        /// </summary>
        public string Name
        {
            get => Entity.Name;
            set
            {
                Entity.Name = value;
                OnPropertyChanged();
            }
        }
        public int? SubjectId
        {
            get => Entity.SubjectId;
            set
            {
                Entity.SubjectId = value;
                OnPropertyChanged();
            }
        }
        public string SubjectName
        {
            get => Entity.SubjectName;
            set
            {
                Entity.SubjectName = value;
                OnPropertyChanged();
            }
        }
        public string Code
        {
            get => Entity.Code;
            set
            {
                Entity.Code = value;
                OnPropertyChanged();
            }
        }
        public string Active
        {
            get => Entity.Active;
            set
            {
                Entity.Active = value;
                OnPropertyChanged();
            }
        }
        public int? CreditUnits
        {
            get => Entity.CreditUnits;
            set
            {
                Entity.CreditUnits = value;
                OnPropertyChanged();
            }
        }
        public string Description
        {
            get => Entity.Description;
            set
            {
                Entity.Description = value;
                OnPropertyChanged();
            }
        }
        public int? Units
        {
            get => Entity.Units;
            set
            {
                Entity.Units = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// ShowBox and ShowRecover are computed from this value, so they are re-notified here;
        /// writing Entity.IsArchived directly would leave bound views stale.
        /// </summary>
        public string IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowBox));
                OnPropertyChanged(nameof(ShowRecover));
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
        /// The check ignores case, so "No" gives "Visible". A null IsArchived, or any text other
        /// than yes or no, collapses both ShowBox and ShowRecover. JsonIgnore keeps both out of
        /// serialized output.
        /// </summary>
        [JsonIgnore] public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        [JsonIgnore] public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
        public ObservableCollection<TimeTableModel> TimeTables { get; set; }
    }
}
