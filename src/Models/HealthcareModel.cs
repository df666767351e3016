/*
 * Wraps a Healthcare entity for the UI: each record property reads and writes the entity directly
 * and raises a change notification. Toolkit-generated observable fields hold view state. These
 * include visibility strings, sizes, flags and edit-form selections. Setting EditSearchText
 * triggers a reload of every student. The reload fills an unfiltered list and a name-filtered
 * list, then picks the student to show in the edit form.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;

namespace SchoolUI.Models
{
    // Model for handling application logic in School
    public partial class HealthcareModel : ObservableObject
    {
        /// <summary>
        /// The instance passed to the constructor is the only backing store, so edits made through
        /// this model land on that same entity object.
        /// </summary>
        public Healthcare Entity { get; }

        // Constructors
        public HealthcareModel(Healthcare entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;

        public int? YearId
        {
            get => Entity.AcademicYearId;
            // Each wrapper setter writes the entity first, then notifies. No equality check is
            // made, so the notification is raised even when the value is unchanged.
            set { Entity.AcademicYearId = value; OnPropertyChanged(nameof(YearId)); }
        }

        public string? Year
        {
            get => Entity.YearName;
            set { Entity.YearName = value; OnPropertyChanged(nameof(Year)); }
        }

        public int? TermId
        {
            get => Entity.AcademicTermId;
            set { Entity.AcademicTermId = value; OnPropertyChanged(nameof(TermId)); }
        }

        public int? TermNumber
        {
            get => Entity.TermNumber;
            set { Entity.TermNumber = value; OnPropertyChanged(nameof(TermNumber)); }
        }

        public int? StudentId
        {
            get => Entity.StudentId;
            set { Entity.StudentId = value; OnPropertyChanged(nameof(StudentId)); }
        }

        public string? StudentNames
        {
            get => Entity.StudentNames;
            set { Entity.StudentNames = value; OnPropertyChanged(nameof(StudentNames)); }
        }

        public int? ReportByEmployeeId
        {
            get => Entity.ReportByEmployeeId;
            set { Entity.ReportByEmployeeId = value; OnPropertyChanged(nameof(ReportByEmployeeId)); }
        }

        public string? ReportByEmployeeNames
        {
            get => Entity.ReportByEmployeeNames;
            set { Entity.ReportByEmployeeNames = value; OnPropertyChanged(nameof(ReportByEmployeeNames)); }
        }

        public string? Report
        {
            get => Entity.Report;
            set { Entity.Report = value; OnPropertyChanged(nameof(Report)); }
        }

        /// <summary>
        /// Held as a string rather than a bool. ShowBox and ShowRecover are recomputed from it on
        /// every read.
        /// </summary>
        public string? IsArchived
        {
            get => Entity.IsArchived;
            set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); }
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

        // Properties for view requirements
       

        [ObservableProperty] private bool isVisible = true;
        /// <summary>
        /// Holds visibility as the strings "Visible" or "Collapsed" rather than as a bool.
        /// </summary>
        [ObservableProperty] private string isEditing = "Visible";
        [ObservableProperty] private string isFormOn = "Collapsed";
        /// <summary>
        /// Compares case-insensitively. For example, "No" lowers to "no" and gives "Visible". Null,
        /// or any value other than yes or no, leaves both ShowBox and ShowRecover "Collapsed".
        /// </summary>
        [JsonIgnore] public string ShowBox => (IsArchived?.ToLower() == "no") ? "Visible" : "Collapsed";
        [JsonIgnore] public string ShowRecover => (IsArchived?.ToLower() == "yes") ? "Visible" : "Collapsed";
        /// <summary>
        /// The height is kept as the string "46", not a number.
        /// </summary>
        [JsonIgnore][ObservableProperty] private string height = "46";
        [JsonIgnore][ObservableProperty] private bool showDetails;
        [JsonIgnore][ObservableProperty] private bool showEditForm;
        [JsonIgnore][ObservableProperty] private bool isBusy;

        [JsonIgnore][ObservableProperty] private SchoolYearModel editYear;
        [JsonIgnore][ObservableProperty] private SchoolTermModel editTerm;
        [JsonIgnore][ObservableProperty] private EmployeeModel editEmployee;
        [JsonIgnore][ObservableProperty] private StudentModel editStudent;
        [JsonIgnore][ObservableProperty] private string editReport;
        [JsonIgnore][ObservableProperty] private string editSearchText;
        // Observable Collections for View filtering

        [JsonIgnore][ObservableProperty] private ObservableCollection<StudentModel> filStudents;
        /// <summary>
        /// DefStudents receives the full, unfiltered student list on each reload, while FilStudents
        /// receives only the matches.
        /// </summary>
        [JsonIgnore][ObservableProperty] private ObservableCollection<StudentModel> defStudents;

        /// <summary>
        /// Generated hook run after EditSearchText changes. The load task is discarded, so the
        /// setter returns before loading finishes.
        /// </summary>
        partial void OnEditSearchTextChanged(string value)
        {
            _ = LoadEditStudentsAsync();
        }

        public async Task LoadEditStudentsAsync()
        {
            // Fetches every student on each call; filtering happens afterwards in memory.
            var allStudents = await AppDataHelper.GetAllStudentsAsync();
            var allStudentModels = allStudents.Select(s => new StudentModel(s)).ToList();
            DefStudents = new ObservableCollection<StudentModel>(allStudentModels);

            // A null search becomes empty, and empty or whitespace matches every student. For
            // example, "  AnN " becomes "ann", which matches a first name such as "Joanna".
            string search = EditSearchText?.Trim().ToLower() ?? string.Empty;
            // A student passes if the search text appears in the first, middle or last name. A
            // null name part counts as no match.
            var filteredList = allStudentModels.Where(s =>
                (string.IsNullOrWhiteSpace(search) ||
                (s.FirstName?.ToLower().Contains(search) ?? false) ||
                (s.MiddleName?.ToLower().Contains(search) ?? false) ||
                (s.LastName?.ToLower().Contains(search) ?? false))
            ).ToList();

            FilStudents = new ObservableCollection<StudentModel>(filteredList);

            // While searching, the first match becomes the selection, or null when nothing
            // matches.
            if (FilStudents.Any())
            {
                EditStudent = FilStudents.First();
            }
            else
            {
                EditStudent = null;
            }

            // Force selection to actual record if not searching
            if (string.IsNullOrWhiteSpace(search))
            {
                // With no search text, the first-item choice is overridden. The selection becomes
                // the student whose Id equals this record's StudentId, or null if none is found.
                EditStudent = DefStudents?.FirstOrDefault(s => s.Id == StudentId);
            }
        }
    }
}
