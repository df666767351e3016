/*
 * Wraps a ScheduleGame so a view can bind to it: each mirrored property reads from and writes
 * straight into the wrapped entity, then raises PropertyChanged under its own name. Alongside sit
 * view-only flags, generated by the CommunityToolkit source generator from [ObservableProperty]
 * fields, that drive visibility, busy state and an edit form. The edit fields live only on the
 * model, so typing into them leaves the entity unchanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class ScheduleGameModel : ObservableObject 
    {
        /// <summary>
        /// Keeps the given entity by reference, so changes made through this model appear on that
        /// same object.
        /// </summary>
        public ScheduleGameModel(ScheduleGame entity)
        {
            Entity = entity;
        }

        public ScheduleGame Entity { get; }

        /// <summary>
        /// Read-only: the game's id can't be changed through the model.
        /// </summary>
        public int Id => Entity.Id;

        public string SportNames
        {
            get => Entity.SportNames;
            set
            {
                Entity.SportNames = value;
                // OnPropertyChanged with no argument takes the caller's name, here SportNames; it
                // fires on every set, even when the value is unchanged.
                OnPropertyChanged();
            }
        }

        public string Date
        {
            get => Entity.Date;
            set
            {
                Entity.Date = value;
                OnPropertyChanged();
            }
        }

        public string StartTime
        {
            get => Entity.StartTime;
            set
            {
                Entity.StartTime = value;
                OnPropertyChanged();
            }
        }

        public string? EndTime
        {
            get => Entity.EndTime;
            set
            {
                Entity.EndTime = value;
                OnPropertyChanged();
            }
        }

        public string Location
        {
            get => Entity.Location;
            set
            {
                Entity.Location = value;
                OnPropertyChanged();
            }
        }

        public string Opponent
        {
            get => Entity.Opponent;
            set
            {
                Entity.Opponent = value;
                OnPropertyChanged();
            }
        }

        public string? GameStatus
        {
            get => Entity.GameStatus;
            set
            {
                Entity.GameStatus = value;
                OnPropertyChanged();
            }
        }

        public string? Details
        {
            get => Entity.Details;
            set
            {
                Entity.Details = value;
                OnPropertyChanged();
            }
        }
        public string? OutComeNotes
        {
            get => Entity.OutComeNotes;
            set
            {
                Entity.OutComeNotes = value;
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

        /// <summary>
        /// Computed on each read from IsArchived: "No" or "no" gives "Visible", while null, "yes"
        /// or any other text gives "Collapsed". No change event is raised under this name.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        /// <summary>
        /// Mirror of ShowBox: only "yes" in any case yields "Visible", so a value that is neither
        /// yes nor no hides both.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

        [ObservableProperty] private bool isVisible = true;

        [ObservableProperty] private bool showDetails;
        [ObservableProperty] private bool showEditForm;
        /// <summary>
        /// Visibility kept as the strings "Visible" and "Collapsed" rather than bools; the editing
        /// view starts shown and the form hidden.
        /// </summary>
        [ObservableProperty] private string isEditing = "Visible";
        [ObservableProperty] private string isFormOn = "Collapsed"; 

        [ObservableProperty] private bool isBusy;

        // Edit form bindings
        [ObservableProperty] private SportModel? editSport;
        /// <summary>
        /// Edit fields start null and stay apart from Entity; setting them raises change events but
        /// writes nothing to the wrapped game.
        /// </summary>
        [ObservableProperty] private string? editDate;
        [ObservableProperty] private string? editStart;
        [ObservableProperty] private string? editEnd;
        [ObservableProperty] private string? editLocation;
        [ObservableProperty] private string? editOpponent;
        [ObservableProperty] private string? editGameStatus;
        [ObservableProperty] private string? editOutcome;
    }
}
