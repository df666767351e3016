/*
 * Wraps an AthleteSport entity, which pairs AthleteId with SportId and carries the athlete's
 * position, activity flag and descriptive copies such as names and photo. Each pass-through
 * property writes to the entity and raises its own change notification. IsArchived also refreshes
 * the derived ShowBox and ShowRecover values. The generated fields at the end hold edit-form
 * state: visibility flags plus the chosen sport, athlete and position, none of which is written to
 * the entity here.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class AthleteSportModel : ObservableObject
    {
        public AthleteSportModel(AthleteSport entity)
        {

            // The entity is kept as given; with null, every pass-through property throws
            // NullReferenceException.
            Entity = entity;
        }

        public AthleteSport Entity { get; }

        public int Id => Entity.Id;

        public int? AthleteId
        {
            get => Entity.AthleteId;
            set
            {
                Entity.AthleteId = value;
                OnPropertyChanged(nameof(AthleteId));
            }
        }

        /// <summary>
        /// Names, sport name, photo, grade and details are stored on the entity beside the ids;
        /// setting AthleteId or SportId leaves them unchanged.
        /// </summary>
        public string AthleteNames
        {
            get => Entity.AthleteNames;
            set
            {
                Entity.AthleteNames = value;
                OnPropertyChanged(nameof(AthleteNames));
            }
        }


        public int? SportId
        {
            get => Entity.SportId;
            set
            {
                Entity.SportId = value;
                OnPropertyChanged(nameof(SportId));
            }
        }



        public string SportName
        {
            get => Entity.SportName;
            set
            {
                Entity.SportName = value;
                OnPropertyChanged(nameof(SportName));
            }
        }



        /// <summary>
        /// Reads and writes Entity.Position.
        /// </summary>
        public string Position
        {
            get => Entity.Position;
            set
            {
                Entity.Position = value;
                OnPropertyChanged(nameof(Position));
            }
        }


        public string IsActive
        {
            get => Entity.IsActive;
            set
            {
                Entity.IsActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public string AthleteDetails
        {
            get => Entity.AthleteDetails;
            set
            {
                Entity.AthleteDetails = value;
                OnPropertyChanged(nameof(AthleteDetails));
            }
        }

        public string AthletePhoto
        {
            get => Entity.AthletePhoto;
            set
            {
                Entity.AthletePhoto = value;
                OnPropertyChanged(nameof(AthletePhoto));
            }
        }

        /// <summary>
        /// A null or empty AthletePhoto yields null. Otherwise the base URL setting and the photo
        /// are concatenated with no slash handling. The AthletePhoto setter raises no notification
        /// for ImageUri.
        /// </summary>
        public Uri ImageUri =>
     string.IsNullOrEmpty(AthletePhoto)
         ? null
         : new Uri(Properties.Settings.Default._baseUrl + AthletePhoto);


        public string AthleteGrade
        {
            get => Entity.AthleteGrade;
            set
            {
                Entity.AthleteGrade = value;
                OnPropertyChanged(nameof(AthleteGrade));
            }
        }





        public string IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                // ShowBox and ShowRecover derive from IsArchived, so their notifications are
                // raised here too.
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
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
        /// The comparison ignores case. Null or any value other than no or yes makes both ShowBox
        /// and ShowRecover Collapsed.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";



        // for edit
        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool showDetails;

        [ObservableProperty]
        private bool showEditForm;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// No change handlers are declared for these fields, so choosing EditSport or EditAthlete
        /// does not update SportId or AthleteId. EditPosition is likewise not copied into Position.
        /// </summary>
        [ObservableProperty] private SportModel editSport;

        [ObservableProperty] private AthleteModel editAthlete;

        [ObservableProperty] private string editPosition;

        /// <summary>
        /// These hold the text "Visible" or "Collapsed" rather than a bool, matching ShowBox and
        /// ShowRecover.
        /// </summary>
        [ObservableProperty] private string isEditing = "Visible";


        [ObservableProperty] private string isFormOn = "Collapsed";
    }
}
