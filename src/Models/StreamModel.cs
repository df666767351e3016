/*
 * Wraps a Streamm entity for binding. The pass-through properties read and write the entity and
 * raise change notifications. Generated observable properties hold view state and pending edit
 * values. ShowBox and ShowRecover turn the IsArchived text into visibility strings, which its
 * setter keeps refreshed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class StreamModel:ObservableObject
    {
        /// <summary>
        /// Assigned only in the constructor. The pass-through properties share this one instance,
        /// so an edit made through them changes the entity itself.
        /// </summary>
        public Streamm Entity { get; }
        public StreamModel(Streamm entity)
        {
            Entity = entity;
        }
        [ObservableProperty]
        bool showEditForm;

        [ObservableProperty]
        bool isVisible = true;

        [ObservableProperty]
        bool isBusy;

        /// <summary>
        /// IsEditing and IsFormOn carry visibility as strings, starting as "Visible" and
        /// "Collapsed" respectively.
        /// </summary>
        [ObservableProperty]
        string isEditing = "Visible";

        [ObservableProperty]
        string isFormOn = "Collapsed";

        /// <summary>
        /// No setter: the id is only ever read from the entity.
        /// </summary>
        public int Id
        {
            get => Entity.Id;
        }

        public string StreamName
        { get => Entity.StreamName; set { Entity.StreamName = value; OnPropertyChanged(nameof(StreamName)); } }
        public int? StreamCapacity
        { get => Entity.StreamCapacity; set { Entity.StreamCapacity = value; OnPropertyChanged(nameof(StreamCapacity)); } }

        public int? TeacherId
        { get => Entity.TeacherId; set { Entity.TeacherId = value; OnPropertyChanged(nameof(TeacherId)); } }

        /// <summary>
        /// The name differs from the entity member: ClassTeacher reads and writes
        /// Entity.TeacherNames but raises its notification as ClassTeacher.
        /// </summary>
        public string? ClassTeacher
        { get => Entity.TeacherNames; set { Entity.TeacherNames = value; OnPropertyChanged(nameof(ClassTeacher)); } }

        public string? LevelName
        { get => Entity.LevelName; set { Entity.LevelName = value; OnPropertyChanged(nameof(LevelName)); } }

        public int? LevelId
        { get => Entity.LevelId; set { Entity.LevelId = value; OnPropertyChanged(nameof(LevelId)); } }
        /// <summary>
        /// Seat figures are stored on the entity as given. This class does not compute
        /// OccupiedSeats or RemainingSeats from StreamCapacity.
        /// </summary>
        public int? OccupiedSeats
        { get => Entity.OccupiedSeats; set { Entity.OccupiedSeats = value; OnPropertyChanged(nameof(OccupiedSeats)); } }
        public int? RemainingSeats
        { get => Entity.RemainingSeats; set { Entity.RemainingSeats = value; OnPropertyChanged(nameof(RemainingSeats)); } }
        public int? CapacityStatus
        { get => Entity.CapacityStatus; set { Entity.CapacityStatus = value; OnPropertyChanged(nameof(CapacityStatus)); } }

        public string? IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
                // Both derived visibility strings depend on IsArchived, so they are announced
                // again with it.
                OnPropertyChanged(nameof(ShowBox));
                OnPropertyChanged(nameof(ShowRecover));
            }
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
        /// With IsArchived "NO", ToLower gives "no" and this returns "Visible". A null value skips
        /// ToLower through ?. and compares unequal, giving "Collapsed". JsonIgnore leaves it out of
        /// serialized JSON.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

        /// <summary>
        /// These pending edit values are generated as EditEmployee, EditLevel, EditStreamName and
        /// EditStreamCapacity. This class never copies them onto the entity.
        /// </summary>
        [ObservableProperty] private EmployeeModel editEmployee;

        [ObservableProperty] private YearLevelModel editLevel;

        [ObservableProperty] private string editStreamName;

        /// <summary>
        /// The value is nullable, so the capacity being edited can be left empty.
        /// </summary>
        [ObservableProperty] private int? editStreamCapacity;


    }
}
