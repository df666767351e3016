/*
 * Wraps a Classroom entity for UI binding. Each data property reads and writes straight through to
 * Entity and raises PropertyChanged under its own name, so the wrapper keeps no copy of those
 * values. Generated observable fields hold list and edit-form state apart from Entity, so form
 * input can be staged without touching the entity. Visibility is passed as the strings "Visible"
 * and "Collapsed" rather than as booleans.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class ClassroomModel : ObservableObject
    {
        /// <summary>
        /// Set once by the constructor. Every pass-through property below reads and writes this
        /// same instance, so anything else holding it sees the changes.
        /// </summary>
        public Classroom Entity { get; }
        [ObservableProperty]
        private bool isVisible = true;
        [ObservableProperty]
        private bool showEditForm = false;
        [ObservableProperty]
        private bool isBusy = false;
        /// <summary>
        /// Starts as "Visible" while IsFormOn starts as "Collapsed". The two are set independently,
        /// and nothing here keeps them opposite.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";
        [ObservableProperty]
        private string isFormOn = "Collapsed";
        [ObservableProperty]
        private ClassroomTypeModel editRoomType;
        [ObservableProperty]
        private string editRoomName;
        [ObservableProperty]
        private int? editRoomCapacity;

        public ClassroomModel(Classroom entity) => Entity = entity;

        public int Id => Entity.Id;

        public string RoomName { get => Entity.RoomName;
                                 set { Entity.RoomName = value; OnPropertyChanged(nameof(RoomName)); } }

        public int? RoomCapacity { get => Entity.RoomCapacity;
                                   set { Entity.RoomCapacity = value; OnPropertyChanged(nameof(RoomCapacity)); } }

        public int? RoomTypeId { get => Entity.RoomTypeId;
                               set { Entity.RoomTypeId = value; OnPropertyChanged(nameof(RoomTypeId)); } }

        public string RoomTypeName { get => Entity.ClassRoomTypeName;
                                   set { Entity.ClassRoomTypeName = value; OnPropertyChanged(nameof(RoomTypeName)); } }

        public int? OccupiedSeats { get => Entity.OccupiedSeats;
                                  set { Entity.OccupiedSeats = value; OnPropertyChanged(nameof(OccupiedSeats)); } }

        public int? RemainingSeats { get => Entity.RemainingSeats;
                                   set { Entity.RemainingSeats = value; OnPropertyChanged(nameof(RemainingSeats)); } }

        public int? CapacityStatus { get => Entity.CapacityStatus;
                                   set { Entity.CapacityStatus = value; OnPropertyChanged(nameof(CapacityStatus)); } }

        public string IsArchived { get => Entity.IsArchived;
                                 set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); } }

        public DateTime? CreatedAt { get => Entity.CreatedAt;
                                     set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); } }

        public DateTime? UpdatedAt { get => Entity.UpdatedAt;
                                     set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); } }
        
        /// <summary>
        /// The check ignores case, so "No" or "NO" shows the box, while null or any other value
        /// collapses it. The IsArchived setter notifies only IsArchived, so bindings to this
        /// property are not told when it changes.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        
        /// <summary>
        /// With IsArchived "yes", this is "Visible" and ShowBox is "Collapsed". A value such as
        /// "maybe" collapses both.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
