/*
 * Wraps a StudentClass entity for binding: pass-through properties read and write the entity and
 * raise change notifications, while generated observable fields hold the edit form's own state.
 * Choosing a new EditLevel starts an asynchronous refresh. The refresh loads all school classes,
 * filters them to that grade, swaps them into EditSchoolClasses and then reselects EditClass.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Enums;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using System.Windows;

namespace SchoolUI.Models
{
    public partial class StudentClassModel : ObservableObject
    {
        /// <summary>
        /// Every pass-through property below reads from and writes to this same instance, so edits
        /// change the entity itself.
        /// </summary>
        public StudentClass Entity { get; }

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy;
        [ObservableProperty]
        private bool showDetails;
        [ObservableProperty]
        private bool showEditStudentClassForm;

        [ObservableProperty]
        private SchoolYearModel editYear;
        [ObservableProperty]
        private SchoolTermModel editTerm;
        /// <summary>
        /// Changing this runs OnEditLevelChanged, which rebuilds EditSchoolClasses for the chosen
        /// grade.
        /// </summary>
        [ObservableProperty]
        private StudentGradeModel editLevel;

        [ObservableProperty]
        public bool editIsDropped;
        [ObservableProperty]
        private SchoolClassModel editClass;

        /// <summary>
        /// Held as the names of Visibility values rather than the enum itself, like ShowBox and
        /// ShowRecover.
        /// </summary>
        [ObservableProperty]
        private string isEditing = Visibility.Visible.ToString();
        [ObservableProperty]
        private string isFormOn = Visibility.Collapsed.ToString();

        [ObservableProperty]
        private ObservableCollection<SchoolClassModel> editSchoolClasses = [];
        public StudentClassModel(StudentClass entity)
        {
            Entity = entity;
        }
        public int Id => Entity.Id;

        public int? StudentId { get => Entity.StudentId; set { Entity.StudentId = value; OnPropertyChanged(); } }
        public string StudentNames { get => Entity.StudentNames; set { Entity.StudentNames = value; OnPropertyChanged(); } }

        public int? YearId { get => Entity.AcademicYearId; set { Entity.AcademicYearId = value; OnPropertyChanged(); } }
        public string Year { get => Entity.YearName; set { Entity.YearName = value; OnPropertyChanged(); } }
        public int? TermId { get => Entity.AcademicTermId; set { Entity.AcademicTermId = value; OnPropertyChanged(); } }
        public int? TermNumber { get => Entity.TermNumber; set { Entity.TermNumber = value; OnPropertyChanged(); } }
        public int? ClassId { get => Entity.ClassId; set { Entity.ClassId = value; OnPropertyChanged(); } }
        public int? SubjectId { get => Entity.SubjectId; set { Entity.SubjectId = value; OnPropertyChanged(); } }


        public string ClassName { get => Entity.ClassName; set { Entity.ClassName = value; OnPropertyChanged(); } }
        public string ClassGrade { get => Entity.ClassGrade; set { Entity.ClassGrade = value; OnPropertyChanged(); } }
        public string ClassTeacher { get => Entity.ClassTeacher; set { Entity.ClassTeacher = value; OnPropertyChanged(); } }
        public string IsDropped { get => Entity.IsDropped; set { Entity.IsDropped = value; OnPropertyChanged(); } }
        public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(); } }
        public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(); } }

        /// <summary>
        /// ShowBox and ShowRecover are computed from this value and have no setters, so this setter
        /// raises their change notifications too.
        /// </summary>
        public string IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowBox)); OnPropertyChanged(nameof(ShowRecover)); } }

        /// <summary>
        /// Compared case-insensitively with YesNo.No: "NO" gives Visible, while null or any other
        /// text gives Collapsed.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == YesNo.No.ToString().ToLower() ? Visibility.Visible.ToString() : Visibility.Collapsed.ToString();
        /// <summary>
        /// Visible only when IsArchived matches YesNo.Yes ignoring case, so a null IsArchived
        /// collapses both this and ShowBox.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == YesNo.Yes.ToString().ToLower() ? Visibility.Visible.ToString() : Visibility.Collapsed.ToString();

        /// <summary>
        /// Keeps classes whose trimmed GradeName equals the level's trimmed LevelName, so " P2 "
        /// keeps only "P2" classes. A null level, an empty or blank name, or the Select text keeps
        /// every class.
        /// </summary>
        public async Task<ObservableCollection<SchoolClassModel>> GetFilteredSchoolClassesAsync(StudentGradeModel level)
        {
            var schoolClasses = await AppDataHelper.GetAllSchoolClassesAsync();
            var selectedStdGrade = level?.LevelName?.Trim();

            // Create list from filtered results
            var filteredList = schoolClasses
                .Where(b => string.IsNullOrEmpty(selectedStdGrade) ||
                            selectedStdGrade == GeneralEnum.Select.ToString() ||
                            b.GradeName?.Trim() == selectedStdGrade)
                .Select(e => new SchoolClassModel(e))
                .ToList();

            // Create selectDistrict item and conditionally insert it at the beginning
            var selectDistrict = new SchoolClassModel(new SchoolUI.Data.Entities.Class
            {
                Id = -1,
                ClassName = GeneralEnum.Select.ToString()
            });

            // Insert selectDistrict at the beginning ONLY if list is empty
            if (filteredList.Count == 0)
            {
                // With this placeholder (Id -1, Select text) the returned list is never empty.
                filteredList.Insert(0, selectDistrict);
            }
            return new ObservableCollection<SchoolClassModel>(filteredList);
        }

        /// <summary>
        /// Keeps EditClass if a class with the same Id is in the new list, otherwise takes the
        /// first entry. With Ids 3 and 7 loaded, Id 7 stays selected; with 3 and 5 loaded, it moves
        /// to 3.
        /// </summary>
        private async Task UpdateEditSchoolClassesAsync(StudentGradeModel value)
        {
            EditSchoolClasses = await GetFilteredSchoolClassesAsync(value);
            EditClass = EditSchoolClasses.FirstOrDefault(c => c.Id == EditClass?.Id) ?? EditSchoolClasses.FirstOrDefault();
        }

        partial void OnEditLevelChanged(StudentGradeModel value)
        {
            // The task is discarded, so the property change returns before the classes load and
            // EditClass updates later.
            _ = UpdateEditSchoolClassesAsync(value);
        }
    }
}
