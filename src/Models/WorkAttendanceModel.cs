/*
 * Wraps a WorkPresence attendance record for data binding. Pass-through properties read from the
 * wrapped entity, write into it and raise a change notification under their own name. Several of
 * them are named differently from the entity members they map to. Toolkit-generated fields hold
 * form state, edit values and selections on the model only. Computed members format the date and
 * turn the archive flag into visibility text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class WorkAttendanceModel : ObservableObject
    {
        /// <summary>
        /// Assigned only in the constructor; all pass-through properties share this one instance.
        /// </summary>
        public WorkPresence Entity { get; }

        [ObservableProperty]
        bool showDetails;

        [ObservableProperty]
        bool showEditForm;

        [ObservableProperty]
        bool isBusy;

        /// <summary>
        /// Edit selections are held as model wrappers rather than ids, and changing them does not
        /// alter Entity.
        /// </summary>
        [ObservableProperty]
        SchoolYearModel editYear;


        [ObservableProperty]
        SchoolTermModel editTerm;

        [ObservableProperty]
        EmployeeModel editEmployee;

        [ObservableProperty]
        string editNotes;

        [ObservableProperty]
        DateTime? editDate;

        [ObservableProperty]
        string editStatusOption;


        /// <summary>
        /// Times in the edit form and on the entity are both text rather than time values, so no
        /// parsing happens here.
        /// </summary>
        [ObservableProperty]
        string editTimeIn;

        [ObservableProperty]
        string editTimeOut;

        [ObservableProperty]
        bool isVisible = true;

        /// <summary>
        /// Both start as visibility text: the edit controls are shown and the form is collapsed.
        /// These are the same values that ShowBox and ShowRecover produce.
        /// </summary>
        [ObservableProperty]
        string isEditing = "Visible";

        [ObservableProperty]
        string isFormOn = "Collapsed";

        public WorkAttendanceModel(WorkPresence entity)
        {
            Entity = entity;
        }
        #region Base Entity Methods --------------------------------------------------------------------

        public int Id => Entity.Id;

        /// <summary>
        /// Maps to the entity's AcademicYearId. Likewise, Year maps to YearName and TermId maps to
        /// AcademicTermId.
        /// </summary>
        public int? YearId
        {
            get => Entity.AcademicYearId;
            // Writes through with no equality check, so every set raises a notification.
            set
            {
                Entity.AcademicYearId = value;
                OnPropertyChanged();
            }
        }

        public string? Year
        {
            get => Entity.YearName;
            set
            {
                Entity.YearName = value;
                OnPropertyChanged();
            }
        }

        public int? TermId
        {
            get => Entity.AcademicTermId;
            set
            {
                Entity.AcademicTermId = value;
                OnPropertyChanged();
            }
        }

        public int? TermNumber
        {
            get => Entity.TermNumber;
            set
            {
                Entity.TermNumber = value;
                OnPropertyChanged();
            }
        }

        public int? EmployeeId
        {
            get => Entity.EmployeeId;
            set
            {
                Entity.EmployeeId = value;
                OnPropertyChanged();
            }
        }


        public string? EmployeeNames
        {
            get => Entity.EmployeeNames;
            set
            {
                Entity.EmployeeNames = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// DateString is computed from this value on each read.
        /// </summary>
        public DateTime? Date
        {
            get => Entity.Date;
            set
            {
                Entity.Date = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Formats as a four-digit year, month and day joined by hyphens. A null date yields an
        /// empty string rather than null.
        /// </summary>
        public string? DateString => (Entity.Date?.ToString("yyyy-MM-dd")) ?? string.Empty;

        public string? TimeIn
        {
            get => Entity.TimeIn;
            set
            {
                Entity.TimeIn = value;
                OnPropertyChanged();
            }
        }

        public string? TimeOut
        {
            get => Entity.TimeOut;
            set
            {
                Entity.TimeOut = value;
                OnPropertyChanged();
            }
        }

        public string? Notes
        {
            get => Entity.Notes;
            set
            {
                Entity.Notes = value;
                OnPropertyChanged();
            }
        }

        public string? Status
        {
            get => Entity.Status;
            set
            {
                Entity.Status = value;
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
        /// Case-insensitive: "no" in any case gives Visible, and null or any other text gives
        /// Collapsed. The attribute leaves it out of System.Text.Json output.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
        /// <summary>
        /// Visible only for "yes" in any case, so a flag of "yes" or "no" shows exactly one of the
        /// two.
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
        #endregion
    }
}
