/*
 * Wraps a ClubMembership entity for binding. Its pass-through properties write to Entity and raise
 * PropertyChanged, and generated fields hold list and edit-form state. Setting EditFilterStudent
 * triggers LoadEditStudentsAsync, which reloads every student, keeps the full list in DefStudents
 * and the name-filtered list in EditStudents, and picks EditStudent from them. ShowBox and
 * ShowRecover turn the IsArchived text into visibility strings.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class ClubMembershipModel : ObservableObject
    {
        public ClubMembership Entity { get; }
        [ObservableProperty]
        private bool isVisible = true;
        [ObservableProperty]
        private bool showDetails = false;
        [ObservableProperty]
        private bool showEditForm = false;
        [ObservableProperty]
        private bool isBusy = false;
        [ObservableProperty]
        private string isEditing = "Visible";
        [ObservableProperty]
        private string isFormOn = "Collapsed";
        [ObservableProperty]
        private ClubModel editClub;
        [ObservableProperty]
        private StudentModel editStudent;
        [ObservableProperty]
        private string editRole;
        [ObservableProperty]
        private bool editActive;
        [ObservableProperty]
        private string editFilterStudent;

        /// <summary>
        /// Generated hook that runs after EditFilterStudent is set to a new value. The returned
        /// task is not awaited, so the setter returns before the lists are rebuilt, and quick
        /// successive changes can start several reloads that finish in any order.
        /// </summary>
        partial void OnEditFilterStudentChanged(string value)
        {
            LoadEditStudentsAsync();
        }

        [ObservableProperty]
        private ObservableCollection<StudentModel> editStudents;
        [ObservableProperty]
        private ObservableCollection<StudentModel> defStudents;

        public ClubMembershipModel(ClubMembership entity) => Entity = entity;

        public int Id => Entity.Id;

        public int? ClubId { get => Entity.ClubId;
                                  set { Entity.ClubId = value; OnPropertyChanged(nameof(ClubId)); } }

        public string ClubName { get => Entity.ClubName;
                              set { Entity.ClubName = value; OnPropertyChanged(nameof(ClubName)); } }

        public int? StudentId { get => Entity.StudentId;
                           set { Entity.StudentId = value; OnPropertyChanged(nameof(StudentId)); } }

        public string StudentNames { get => Entity.StudentNames;
                                set { Entity.StudentNames = value; OnPropertyChanged(nameof(StudentNames)); } }

        public string Role { get => Entity.Role;
                             set { Entity.Role = value; OnPropertyChanged(nameof(Role)); } }

        public string ClubType { get => Entity.ClubType;
                                 set { Entity.ClubType = value; OnPropertyChanged(nameof(ClubType)); } }

        public DateTime? JoinedAt { get => Entity.JoinedAt;
                                    set { Entity.JoinedAt = value; OnPropertyChanged(nameof(JoinedAt)); } }

        public string IsActive { get => Entity.IsActive;
                                 set { Entity.IsActive = value; OnPropertyChanged(nameof(IsActive)); } }

        public string IsArchived { get => Entity.IsArchived;
                                 set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); } }

        public DateTime? CreatedAt { get => Entity.CreatedAt;
                                     set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); } }

        public DateTime? UpdatedAt { get => Entity.UpdatedAt;
                                     set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); } }
        
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

    /// <summary>
    /// Fetches the whole student list on every call instead of filtering an earlier result, so
    /// DefStudents reflects the latest fetch.
    /// </summary>
    public async Task LoadEditStudentsAsync()
    {
        var students = (await AppDataHelper.GetAllStudentsAsync())
            .Select(s => new StudentModel(s))
            .ToList();

        DefStudents = new ObservableCollection<StudentModel>(students);

        // The filter is trimmed and lowered once, and a null filter becomes empty, which matches
        // every student. Example: " Ann " becomes "ann", which matches the first name "Joanne" or
        // the last name "Hannah".
        var search = EditFilterStudent?.Trim().ToLower() ?? string.Empty;

        // A student matches if either name contains the search text. A null first or last name
        // counts as no match instead of throwing.
        var filtered = string.IsNullOrWhiteSpace(search)
            ? students
            : students.Where(s =>
                (s.FirstName?.ToLower().Contains(search) ?? false) ||
                (s.LastName?.ToLower().Contains(search) ?? false)
            ).ToList();

        EditStudents = new ObservableCollection<StudentModel>(filtered);
        
        if (!string.IsNullOrWhiteSpace(search))
        {
            // While a search is active, the first match is selected, or null when nothing matches,
            // replacing any earlier pick.
            EditStudent = EditStudents.FirstOrDefault();
        }
        else
        {
            // With no search, the current StudentId is selected again from the full list.
            // EditStudent stays null if StudentId is null or no loaded student has that Id.
            EditStudent = DefStudents.FirstOrDefault(s => s.Id == StudentId);
        }
    }

    }
}
