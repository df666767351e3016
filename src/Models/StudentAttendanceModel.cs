/*
 * Wraps an Attendance entity for WPF data binding. Most public properties read and write straight
 * through to the entity's fields and raise change notification, so any edit made through a binding
 * changes the entity object itself. The [ObservableProperty] fields hold busy, edit-form and
 * visibility state that lives only on this model. Two computed visibility strings depend on
 * IsArchived, and its setter notifies them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;
using System.Windows;

namespace SchoolUI.Models
{
    public partial class StudentAttendanceModel:ObservableObject
    {
       /// <summary>
       /// The CommunityToolkit source generator turns each of these private fields into a public
       /// property with change notification. Nothing in this class writes the Edit values into
       /// Entity.
       /// </summary>
       [ObservableProperty] private bool isBusy;
       [ObservableProperty] private bool showEditForm;
       [ObservableProperty] private DateTime? editDate;
       [ObservableProperty] private SchoolYearModel? editYear;
       [ObservableProperty] private SchoolTermModel? editTerm;
       [ObservableProperty] private YearLevelModel? editYearLevel;
       [ObservableProperty] private StudentModel? editStudent;
       [ObservableProperty] private string? editAbsenceReason;
        [ObservableProperty] private bool isPresent;
        [ObservableProperty] private bool isVisible=true;
        /// <summary>
        /// These hold WPF Visibility names as plain strings. The form starts hidden ("Collapsed")
        /// and the other content starts shown ("Visible").
        /// </summary>
        [ObservableProperty] private string? isEditing = "Visible";
        [ObservableProperty] private string? isFormOn = "Collapsed";
        /// <summary>
        /// Set only once, by the constructor. The constructor has no null check, so a null entity
        /// fails later, on the first property access.
        /// </summary>
        public  Attendance Entity { get; }
        public StudentAttendanceModel(Attendance entity)
        {
            Entity = entity;
        }
        public int Id => Entity.Id;
        /// <summary>
        /// Each pass-through setter writes to Entity and then notifies. Unlike the generated
        /// properties, it raises the event even when the new value equals the old one.
        /// </summary>
        public int? YearId
        {
            get => Entity.AcademicYearId;
            set
            {
                Entity.AcademicYearId = value;
                OnPropertyChanged(nameof(YearId));
            }
        }

        public int? TermId
        {
            get => Entity.AcademicTermId;
            set
            {
                Entity.AcademicTermId = value;
                OnPropertyChanged(nameof(TermId));
            }
        }

        public int? GradeId
        {
            get => Entity.GradeId;
            set
            {
                Entity.GradeId = value;
                OnPropertyChanged(nameof(GradeId));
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

        public string? StudentNames
        {
            get => Entity.StudentNames;
            set
            {
                Entity.StudentNames = value;
                OnPropertyChanged(nameof(StudentNames));
            }
        }

        /// <summary>
        /// The At* names map to differently named entity fields: YearName, TermNumber, GradeName,
        /// AttendanceDate and AttendanceStatus.
        /// </summary>
        public string? AtYear
        {
            get => Entity.YearName;
            set
            {
                Entity.YearName = value;
                OnPropertyChanged(nameof(AtYear));
            }
        }

        public int? AtTerm
        {
            get =>Entity.TermNumber;
            set
            {
                Entity.TermNumber = value;
                OnPropertyChanged(nameof(AtTerm));
            }
        }

        public string? AtLevel
        {
            get => Entity.GradeName;
            set
            {
                Entity.GradeName = value;
                OnPropertyChanged(nameof(AtLevel));
            }
        }

        /// <summary>
        /// The date is stored on the entity as a string, unlike CreatedAt and UpdatedAt.
        /// </summary>
        public string? AtDate
        {
            get => Entity.AttendanceDate;
            set
            {
                Entity.AttendanceDate = value;
                OnPropertyChanged(nameof(AtDate));
            }
        }

        public string? AtStatus
        {
            get => Entity.AttendanceStatus;
            set
            {
                Entity.AttendanceStatus = value;
                OnPropertyChanged(nameof(AtStatus));
            }
        }

        public string? AbsenceReason
        {
            get => Entity.AbsenceReason;
            set
            {
                Entity.AbsenceReason = value;
                OnPropertyChanged(nameof(AbsenceReason));
            }
        }
        /// <summary>
        /// IsArchived holds text such as "yes" or "no", not a bool. Its setter also notifies
        /// ShowBox and ShowRecover, because both are computed from it and their bindings would
        /// otherwise not refresh.
        /// </summary>
        public string? IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
                OnPropertyChanged(nameof(ShowBox));
                OnPropertyChanged(nameof(ShowRecover));
            }
        }

        /// <summary>
        /// The timestamp setters only store what the caller passes; they never set the current
        /// time.
        /// </summary>
        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set
            {
                Entity.CreatedAt = value;
                OnPropertyChanged(nameof(CreatedAt));
            }
        }

        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set
            {
                Entity.UpdatedAt = value;
                OnPropertyChanged(nameof(UpdatedAt));
            }
        }

       
        /// <summary>
        /// [JsonIgnore] keeps these computed strings out of System.Text.Json output. The comparison
        /// ignores case: "No" shows the box, "YES" shows recover, and null or any other text
        /// collapses both.
        /// </summary>
        [JsonIgnore]
        public string? ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        [JsonIgnore]
        public string? ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
