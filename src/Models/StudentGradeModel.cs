/*
 * Wraps a StudentYearLevel entity for binding. Pass-through properties read and write the entity
 * and raise notifications, alongside observable edit-form state such as EditYear, EditGradeLevel
 * and IsEditCurrentGrade. ShowBox and ShowRecover are Visibility values derived from IsArchived,
 * so its setter refreshes them.
 */
using SchoolUI.Data.Entities;
using SchoolUI.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using System.Windows;

namespace SchoolUI.Models
{
    public partial class StudentGradeModel : ObservableObject
    {
        public StudentYearLevel Entity { get; }

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool showEditGradeForm;
        [ObservableProperty]
        private bool isBusy;
        [ObservableProperty]
        private SchoolYearModel editYear;
        [ObservableProperty]
        private YearLevelModel editGradeLevel;
        [ObservableProperty]
        private bool isEditCurrentGrade;
        public StudentGradeModel(StudentYearLevel entity)
        {
            Entity = entity;
        }
        public int Id => Entity.Id;

        public int? StudentId { get => Entity.StudentId; set { Entity.StudentId = value; OnPropertyChanged(); } }
        public string StudentNames { get => Entity.StudentNames; set { Entity.StudentNames = value; OnPropertyChanged(); } }

        public int? LevelId { get => Entity.LevelId; set { Entity.LevelId = value; OnPropertyChanged(); } }
        /// <summary>
        /// Named LevelName here but backed by the entity's GradeName; StudentClassModel matches it
        /// against each class's GradeName.
        /// </summary>
        public string LevelName { get => Entity.GradeName; set { Entity.GradeName = value; OnPropertyChanged(); } }

        public int? YearId { get => Entity.AcademicYearId; set { Entity.AcademicYearId = value; OnPropertyChanged(); } }
        public string Year { get => Entity.YearName; set { Entity.YearName = value; OnPropertyChanged(); } }
        public string IsCurrentGrade { get => Entity.IsCurrentGrade; set { Entity.IsCurrentGrade = value; OnPropertyChanged(); } }
        public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(); } }
        public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(); } }

        /// <summary>
        /// ShowBox and ShowRecover have no setters and depend on this value, so they are notified
        /// here as well.
        /// </summary>
        public string IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowBox)); OnPropertyChanged(nameof(ShowRecover)); } }

        /// <summary>
        /// Only YesNo.Yes, ignoring case, collapses the box; null or any other text leaves it
        /// Visible. For any value, exactly one of ShowBox and ShowRecover is Visible.
        /// </summary>
        [JsonIgnore]
        public Visibility ShowBox => IsArchived?.ToLower() == YesNo.Yes.ToString().ToLower() ? Visibility.Collapsed : Visibility.Visible;
        [JsonIgnore]
        public Visibility ShowRecover => IsArchived?.ToLower() == YesNo.Yes.ToString().ToLower() ? Visibility.Visible : Visibility.Collapsed;
    }
}
