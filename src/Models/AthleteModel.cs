/*
 * Wraps an Athlete entity for UI binding. Most properties read and write straight through to the
 * entity and raise change notifications. Generated observable fields hold edit-form and visibility
 * state that nothing here copies back into the entity. LoadEditStudents fills DefStudents, and
 * later changes to EditFilterStudent narrow EditStudents by name. The _isFiltering flag stops the
 * selections made during filtering from overwriting StudentId, so only a change to EditStudent
 * made outside filtering copies its Id into StudentId.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class AthleteModel : ObservableObject
    {
        public AthleteModel(Athlete entity)
        {

            // The entity is kept as given; with null, every pass-through property throws
            // NullReferenceException.
            Entity = entity;
        }

        public Athlete Entity { get; }

        public int Id => Entity.Id;

        public string Names
        {
            get => Entity.AthleteNames;
            set
            {
                Entity.AthleteNames = value;
                OnPropertyChanged(nameof(Names));
            }
        }

        public int? StudentId
        {
            get => Entity.StudentId;
            set
            {
                Entity.StudentId = value;
                OnPropertyChanged(nameof(StudentId));
            }
        }


        public string Age
        {
            get => Entity.Age;
            set
            {
                Entity.Age = value;
                OnPropertyChanged(nameof(Age));
            }
        }


        public string AthleteGrade
        {
            get => Entity.AthleteGrade;
            set
            {
                Entity.AthleteGrade = value;
                OnPropertyChanged(nameof(AthleteGrade));
            }
        }

        public string Weight
        {
            get => Entity.Weight;
            set
            {
                Entity.Weight = value;
                OnPropertyChanged(nameof(Weight));
            }
        }

        public string MySports
        {
            get => Entity.AthleteSports;
            set
            {
                Entity.AthleteSports = value;
                OnPropertyChanged(nameof(MySports));
            }
        }


        public string Height
        {
            get => Entity.Height;
            set
            {
                Entity.Height = value;
                OnPropertyChanged(nameof(Height));
            }
        }




        /// <summary>
        /// The Photo setter raises no notification for ImageUri, so a binding to ImageUri does not
        /// re-read it when Photo changes.
        /// </summary>
        public string Photo
        {
            get => Entity.Photo;
            set
            {
                Entity.Photo = value;
                OnPropertyChanged(nameof(Photo));
            }
        }


        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool showDetails;

        [ObservableProperty]
        private bool showEditForm;

        [ObservableProperty]
        private bool isBusy;

        /// <summary>
        /// These hold the text "Visible" or "Collapsed" rather than a bool, in the same form as
        /// ShowBox and ShowRecover.
        /// </summary>
        [ObservableProperty] private string isEditing = "Visible";


        [ObservableProperty] private string isFormOn = "Collapsed";

        /// <summary>
        /// EditAge, EditWeight and EditHeight are separate from Age, Weight and Height; nothing
        /// here copies them into the entity.
        /// </summary>
        [ObservableProperty] private string editAge;

        [ObservableProperty] private string editWeight;

        [ObservableProperty] private string editHeight;


        /// <summary>
        /// The base URL setting and Photo are joined by plain concatenation, so no slash is added
        /// or removed between them. A null or empty Photo yields null, and the Uri constructor
        /// throws if the joined text is not an absolute URI.
        /// </summary>
        public Uri ImageUri =>
     string.IsNullOrEmpty(Photo)
         ? null
         : new Uri(Properties.Settings.Default._baseUrl + Photo);


        public string IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                // ShowBox and ShowRecover are computed from IsArchived and have no setters, so
                // their notifications must be raised here.
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
                OnPropertyChanged(nameof(ShowBox)); // Notify ShowBox changed too
                OnPropertyChanged(nameof(ShowRecover)); // Notify ShowRecover changed too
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
        /// The comparison ignores case, so "No" gives Visible. Null or any value other than no or
        /// yes makes both ShowBox and ShowRecover Collapsed.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";




        [ObservableProperty] private StudentModel editStudent;

        [ObservableProperty] private string editFilterStudent;

        [ObservableProperty] private ObservableCollection<StudentModel> editStudents;

        /// <summary>
        /// Clearing the selection outside filtering sets StudentId to null.
        /// </summary>
        partial void OnEditStudentChanged(StudentModel value)
        {
            if (!_isFiltering)
                StudentId = value?.Id;
        }

        partial void OnEditFilterStudentChanged(string value)
        {
            FilterStudents(value);
        }

        [ObservableProperty] private ObservableCollection<StudentModel> defStudents;

        /// <summary>
        /// Both collections come from the same filtered list but are separate instances, so
        /// narrowing EditStudents leaves DefStudents complete. Entries whose FirstName is "Select",
        /// in any case, are dropped.
        /// </summary>
        public void LoadEditStudents(IEnumerable<StudentModel> students)
        {
            var filteredStudents = students
                .Where(s => !string.Equals(s.FirstName, "Select", StringComparison.OrdinalIgnoreCase))
                .ToList();

            DefStudents = new ObservableCollection<StudentModel>(filteredStudents);
            EditStudents = new ObservableCollection<StudentModel>(filteredStudents);
        }

        private bool _isFiltering;

        private void FilterStudents(string search)
        {
            // Filter text entered before LoadEditStudents is ignored.
            if (DefStudents == null)
                return;

            // Set before EditStudent is assigned so OnEditStudentChanged skips it; the finally
            // block resets it on the early return or an exception.
            _isFiltering = true;

            try
            {
                // Blank text restores the full list and reselects the student matching StudentId.
                // The selection is null if StudentId is null or not in the list.
                if (string.IsNullOrWhiteSpace(search))
                {
                    EditStudents = new ObservableCollection<StudentModel>(DefStudents);
                    EditStudent = StudentId.HasValue
                        ? EditStudents.FirstOrDefault(s => s.Id == StudentId.Value)
                        : null;
                    return;
                }

                // For example, " Ann " becomes "ann", which matches a FirstName of "Joanna" or a
                // LastName of "Hannah".
                var query = search.Trim().ToLower();

                var filtered = DefStudents
                    .Where(s =>
                        (s.FirstName?.ToLower().Contains(query) ?? false) ||
                        (s.LastName?.ToLower().Contains(query) ?? false))
                    .ToList();

                EditStudents = new ObservableCollection<StudentModel>(filtered);
                // The first match is selected, but StudentId stays unchanged because _isFiltering
                // is still true; with no matches, EditStudent becomes null.
                EditStudent = EditStudents.FirstOrDefault();
            }
            finally
            {
                _isFiltering = false;
            }
        }


    }
}
