/*
 * Wraps a PracticeSession entity for data binding: each data property reads from and writes
 * straight to the held entity, then raises a change notification. Toolkit-generated fields hold
 * UI-only state, such as visibility strings, busy and detail flags, and a separate set of Edit
 * values. Archive status is kept as text, and two computed visibility strings are derived from it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public partial class PracticeSessionModel : ObservableObject
    {
        public PracticeSessionModel(PracticeSession entity)
        {
            // Entity has no setter, so the wrapped object cannot be swapped after construction,
            // and every forwarding property below goes through it.
            Entity = entity;
        }

        [ObservableProperty] private bool isVisible = true;
        [ObservableProperty] private string isEditing = "Visible";
        [ObservableProperty] private string isFormOn = "Collapsed";
        [ObservableProperty] private bool showDetails;
        [ObservableProperty] private bool showEditForm;
        [ObservableProperty] private bool isBusy;

        public PracticeSession Entity { get; }

        public int Id => Entity.Id;

        public int? SportId
        {
            get => Entity.SportId;
            // The parameterless OnPropertyChanged reports the calling member's name, here SportId,
            // and fires even when the value is unchanged.
            set { Entity.SportId = value; OnPropertyChanged(); }
        }

        public string SportNames
        {
            get => Entity.SportNames;
            set { Entity.SportNames = value; OnPropertyChanged(); }
        }

        public string Rotation
        {
            get => Entity.Rotation;
            set { Entity.Rotation = value; OnPropertyChanged(); }
        }

        public string StartTime
        {
            get => Entity.StartTime;
            set { Entity.StartTime = value; OnPropertyChanged(); }
        }

        public string EndTime
        {
            get => Entity.EndTime;
            set { Entity.EndTime = value; OnPropertyChanged(); }
        }

        public string Location
        {
            get => Entity.Location;
            set { Entity.Location = value; OnPropertyChanged(); }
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

        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

        /// <summary>
        /// These Edit values are a draft held apart from Entity, and nothing in this class copies
        /// them into it.
        /// </summary>
        [ObservableProperty] private SportModel? editSport;

        [ObservableProperty] private string editRotation;

        [ObservableProperty] private string editStart;

        [ObservableProperty] private string editEnd;

        [ObservableProperty] private string editLocation;
    }

}
