/*
 * Wraps a UnitMark entity for data binding. Each pass-through property reads from the wrapped
 * entity, writes straight into it, and then raises a change notification under its own name. The
 * toolkit-generated properties hold edit and display state on the model only. Two computed strings
 * turn the archive flag into visibility text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class UnitMarkModel : ObservableObject
    {
        /// <summary>
        /// Set once by the constructor. Every pass-through property below reads and writes this
        /// same instance, so changes land on it directly.
        /// </summary>
        public UnitMark Entity { get; }


        /// <summary>
        /// The toolkit generates a public ShowEditForm property from this field. Like the Edit
        /// fields below, it lives on the model, so changing it leaves Entity untouched.
        /// </summary>
        [ObservableProperty]
        bool showEditForm;

        [ObservableProperty]
        bool isBusy;

        [ObservableProperty]
        StudentExam editRelatedExam;

        [ObservableProperty]
        CourseUnit editRelatedCourseUnit;

        [ObservableProperty]
        int? editScore;

        [ObservableProperty]
        bool isVisible = true;

        public UnitMarkModel(UnitMark entity)
        {
            Entity = entity;
        }
        #region Base Entity Methods --------------------------------------------------------------------

        /// <summary>
        /// Has no setter here; the key is read from the entity on each access.
        /// </summary>
        public int Id => Entity.Id;

        public int? RelatedStudentExamId
        {
            get => Entity.RelatedStudentExamId;
            // There is no equality check before the write, so every set raises a notification even
            // when the value is unchanged.
            set
            {
                Entity.RelatedStudentExamId = value;
                OnPropertyChanged();
            }
        }

        public int? RelatedCourseUnitId
        {
            get => Entity.RelatedCourseUnitId;
            set
            {
                Entity.RelatedCourseUnitId = value;
                OnPropertyChanged();
            }
        }

        public int? Score
        {
            get => Entity.Score;
            set
            {
                Entity.Score = value;
                OnPropertyChanged();
            }
        }

        public int? MaxScore
        {
            get => Entity.MaxScore;
            set
            {
                Entity.MaxScore = value;
                OnPropertyChanged();
            }
        }

        public string CourseUnitName
        {
            get => Entity.CourseUnitName;
            set
            {
                Entity.CourseUnitName = value;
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

        public int? Units
        {
            get => Entity.Units;
            set
            {
                Entity.Units = value;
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
        /// Compares case-insensitively: "no" or "NO" gives Visible, while null, "yes" or any other
        /// text gives Collapsed. The attribute leaves it out of System.Text.Json output.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        /// <summary>
        /// Mirrors ShowBox for "yes", so a flag of "yes" or "no" in any case shows exactly one of
        /// the two.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
        #endregion
    }
}
