/*
 * Wraps a ClassSchedule entity, linking a class to a period and a day, for binding. Each data
 * property writes through to Entity and raises a change notification for its own name. Generated
 * observable fields carry row state and edit selections for class, period and day. The archive
 * flag is turned into visibility strings for the row box and its recover action.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class TimeTableModel : ObservableObject
    {

        public ClassSchedule Entity { get; }

        [ObservableProperty] private bool isVisible = true;
        [ObservableProperty] private bool isBusy = false;

        [ObservableProperty] private bool showEditForm = false;
        /// <summary>
        /// The three edit selections have no initializer, so they start null although their types
        /// are not marked nullable. Nothing here copies them to or from Entity.
        /// </summary>
        [ObservableProperty]
        private SchoolClassModel editClass;
        [ObservableProperty]
        private PeriodModel editPeriod;
        [ObservableProperty]
        private string editDay;

        public TimeTableModel(ClassSchedule entity)
        {

            Entity = entity;
        }

        /// <summary>
        /// Read-only key taken from the entity.
        /// </summary>
        public int Id => Entity.Id;
        public int? ClassId
        {
            get => Entity.ClassId;
            set
            {
                Entity.ClassId = value;
                OnPropertyChanged(nameof(ClassId));
            }
        }
        public string? ClassName
        {
            get => Entity.ClassName;
            set
            {
                Entity.ClassName = value;
                OnPropertyChanged(nameof(ClassName));
            }
        }
        /// <summary>
        /// PeriodId, PeriodName and PeriodTime are independent values on the entity, so changing
        /// the id does not refresh the name or time.
        /// </summary>
        public int? PeriodId
        {
            get => Entity.PeriodId;
            set
            {
                Entity.PeriodId = value;
                OnPropertyChanged(nameof(PeriodId));
            }
        }
        public string? PeriodName
        {
            get => Entity.PeriodName;
            set
            {
                Entity.PeriodName = value;
                OnPropertyChanged(nameof(PeriodName));
            }
        }
        public string? PeriodTime
        {
            get => Entity.PeriodTime;
            set
            {
                Entity.PeriodTime = value;
                OnPropertyChanged(nameof(PeriodTime));
            }
        }
        public string? Day
        {
            get => Entity.Day;
            set
            {
                Entity.Day = value;
                OnPropertyChanged(nameof(Day));
            }
        }
        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set
            {
                Entity.CreatedAt = value;
                OnPropertyChanged(nameof(CreatedAt));
            }
        }
        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set
            {
                Entity.UpdatedAt = value;
                OnPropertyChanged(nameof(UpdatedAt));
            }
        }
        public string? IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
            }
        }
        /// <summary>
        /// Excluded from JSON. "no" in any case shows the box and "yes" shows recover, while null
        /// or any other text collapses both.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }


}
