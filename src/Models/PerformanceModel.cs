/*
 * Wraps a Performance entity so a view can bind to it. Each pass-through property reads and writes
 * the wrapped entity directly, so an edit lands on the entity at once. Toolkit-generated
 * properties hold per-row view state and draft edit values, and these live only in this object.
 * ShowBox and ShowRecover are computed from IsArchived on every read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public partial class PerformanceModel(Performance entity) : ObservableObject
    {
        /// <summary>
        /// Set once from the primary constructor and never replaced, so every property below works
        /// on this one instance, and any other holder of the same entity sees each change made
        /// through this model.
        /// </summary>
        public Performance Entity { get; } = entity;
      
        /// <summary>
        /// Read-only and raises no notification, so an Id assigned to the entity later is not
        /// announced to bindings.
        /// </summary>
        public int Id => Entity.Id;

        /// <summary>
        /// Maps to the entity's SportId. Each setter raises change for its own name (IsArchived also
        /// for ShowBox and ShowRecover), with no validation and no old-value check.
        /// </summary>
        public int? SportId
        {
            get => Entity.SportId;
            set
            {
                Entity.SportId = value;
                OnPropertyChanged();
            }
        }
        public string? SportName
        {
            get => Entity.SportName;
            set
            {
                Entity.SportName = value;
                OnPropertyChanged();
            }
        }

        public int? AthleteId
        {
            get => Entity.AthleteId;
            set
            {
                Entity.AthleteId = value;
                OnPropertyChanged();
            }
        }
        public string? AthleteNames
        {
            get => Entity.AthleteNames;
            set
            {
                Entity.AthleteNames = value;
                OnPropertyChanged();
            }
        }
        public string? AthletePosition
        {
            get => Entity.AthletePosition;
            set
            {
                Entity.AthletePosition = value;
                OnPropertyChanged();
            }
        }

        public int? GameId
        {
            get => Entity.GameId;
            set
            {
                Entity.GameId = value;
                OnPropertyChanged();
            }
        }
        public string? GameDetails
        {
            get => Entity.GameDetails;
            set
            {
                Entity.GameDetails = value;
                OnPropertyChanged();
            }
        }

        public string? Score
        {
            get => Entity.Score;
            set
            {
                Entity.Score = value;
                OnPropertyChanged();
            }
        }
        public string? Note
        {
            get => Entity.Note;
            set
            {
                Entity.Note = value;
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
        /// Each [ObservableProperty] field gets a generated public property with a capitalised name
        /// (IsVisible, ShowDetails and so on) that raises change notification; the generator
        /// requires the class to be partial.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool showDetails;

        /// <summary>
        /// IsEditing and IsFormOn hold visibility names as plain strings rather than booleans.
        /// IsEditing starts as Visible and IsFormOn starts as Collapsed.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";

        [ObservableProperty]
        private string isFormOn = "Collapsed";

        [ObservableProperty]
        private bool showEditForm;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// EditAthlete, EditScheduledGame, EditScore and EditNote are drafts kept apart from the
        /// entity. Nothing here copies them into it, so a pending edit leaves Score, Note and the
        /// ids unchanged.
        /// </summary>
        [ObservableProperty]
        private AthleteSportModel? editAthlete;

        [ObservableProperty]
        private ScheduleGameModel? editScheduledGame;

        [ObservableProperty]
        private string? editScore;

        [ObservableProperty]
        private string? editNote;

        /// <summary>
        /// Lower-cases IsArchived before comparing, so "No", "no" and "NO" all give Visible, while
        /// null or any other text gives Collapsed. JsonIgnore keeps this derived value out of
        /// System.Text.Json output.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        /// <summary>
        /// Mirrors ShowBox for "yes". A null or unrecognised IsArchived collapses both.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
