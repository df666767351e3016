/*
 * Wraps a Sport entity for data binding. Each pass-through property reads and writes the entity
 * and raises a change notification. The [ObservableProperty] fields get generated public
 * properties that hold view state and edit values apart from the entity. ShowBox and ShowRecover
 * are derived from IsArchived, so its setter also notifies them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class SportModel : ObservableObject
    {
        /// <summary>
        /// Set once by the constructor and never replaced. Every pass-through property below reads
        /// and writes this same instance, so changes made through the model land on the entity
        /// itself.
        /// </summary>
        public Sport Entity { get; }

        [ObservableProperty]
        bool showDetails;

        [ObservableProperty]
        bool showEditForm;

        [ObservableProperty]
        bool isVisible = true;

        [ObservableProperty]
        bool isBusy;

        /// <summary>
        /// Visibility is kept as the strings "Visible" and "Collapsed" rather than as bools. This
        /// one starts as "Visible" while IsFormOn starts as "Collapsed".
        /// </summary>
        [ObservableProperty]
        string isEditing = "Visible";

        [ObservableProperty]
        string isFormOn = "Collapsed";


        public SportModel(Sport entity)
        {
            Entity = entity;
        }
        /// <summary>
        /// Read-only: the id comes from the entity and has no setter here.
        /// </summary>
        public int Id
        {
            get => Entity.Id;
        }

        public string Name
        {
            get => Entity.Name;
            set
            {
                Entity.Name = value;
                // The entity is written first, then OnPropertyChanged tells bound views the value
                // changed.
                OnPropertyChanged(nameof(Name));
            }
        }

        public int? Coach
        {
            get => Entity.CoachId;
            set
            {
                Entity.CoachId = value;
                OnPropertyChanged(nameof(Coach));
            }
        }
        public string? CoachNames
        {
            get => Entity.CoachNames;
            set
            {
                Entity.CoachNames = value;
                OnPropertyChanged(nameof(CoachNames));
            }
        }

        public int? AssistantCoach
        {
            get => Entity.AssistantId;
            set
            {
                Entity.AssistantId = value;
                OnPropertyChanged(nameof(AssistantCoach));
            }
        }
        public string? AssistantNames
        {
            get => Entity.AssistantNames;
            set
            {
                Entity.AssistantNames = value;
                OnPropertyChanged(nameof(AssistantNames));
            }
        }
        public int? TeamCount
        {
            get => Entity.TeamCount;
            set
            {
                Entity.TeamCount = value;
                OnPropertyChanged(nameof(TeamCount));
            }
        }
        public string? IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
                // ShowBox and ShowRecover are computed from IsArchived and have no setters. They
                // must be announced here, or bound views would keep stale values.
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
        /// These edit values are separate from the entity. Nothing in this class copies them into
        /// Name, Coach or AssistantCoach.
        /// </summary>
        [ObservableProperty] private EmployeeModel editCoach;

        [ObservableProperty] private EmployeeModel editAssistant;

        [ObservableProperty]
        string editName;

        /// <summary>
        /// The match ignores case, so "No" or "no" gives "Visible", while null, "yes" or any other
        /// text gives "Collapsed". JsonIgnore keeps this derived value out of JSON output.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        /// <summary>
        /// Mirrors ShowBox for "yes". For "yes" or "no" exactly one of the two is "Visible"; for
        /// null or any other value neither is.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
