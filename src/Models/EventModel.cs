/*
 * Wraps an Event entity for the UI. Pass-through properties read and write that entity directly
 * and raise change notifications, while generated observable fields hold edit-form state and
 * visibility strings such as "Visible" or "Collapsed". ShowBox and ShowRecover derive visibility
 * from the archived flag text. Assigning EditYear triggers a reload of all terms, filters them to
 * that year and reselects a term.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace SchoolUI.Models
{
    public partial class EventModel : ObservableObject
    {
        /// <summary>
        /// Single backing store: every pass-through setter mutates this same Event object in place,
        /// so changes show on the instance the caller passed in.
        /// </summary>
        public Event Entity { get; }

        // BASE
        [ObservableProperty] private bool isVisible = true;
        [ObservableProperty] private bool showDetails;
        [ObservableProperty] private bool showEditForm;
        [ObservableProperty] private bool isBusy;
        /// <summary>
        /// Height is kept as a string rather than a number.
        /// </summary>
        [ObservableProperty] private string height = "46";
        [ObservableProperty] private string editTitle;
        [ObservableProperty] private string editLocation;
        [ObservableProperty] private string editDetails;
        [ObservableProperty] private DateTime? editDate;
        [ObservableProperty] private string editStartTime;
        [ObservableProperty] private string editEndTime;
        [ObservableProperty] private string editStatus;
        /// <summary>
        /// IsEditing and IsFormOn hold visibility strings rather than booleans.
        /// </summary>
        [ObservableProperty] private string isEditing = "Visible";
        [ObservableProperty] private string isFormOn = "Collapsed";

        // Dropdowns
        [ObservableProperty] private ObservableCollection<SchoolYearModel> editYears;
        /// <summary>
        /// The generated setter for this field calls OnEditYearChanged, which starts the term
        /// reload.
        /// </summary>
        [ObservableProperty] private SchoolYearModel editYear;

        /// <summary>
        /// AllSchoolTerms keeps the unfiltered term list, while EditTerms holds only the terms for
        /// the selected year.
        /// </summary>
        [ObservableProperty] private ObservableCollection<SchoolTermModel> allSchoolTerms;
        [ObservableProperty] private ObservableCollection<SchoolTermModel> editTerms;
        [ObservableProperty] private SchoolTermModel editTerm;
        

        public EventModel(Event entity)
        {
            Entity = entity;
        }

        // ===== PASS-THROUGH =====
        public int Id => Entity.Id;

        public int? YearId
        {
            get => Entity.AcademicYearId;
            // Writes the entity first, then raises PropertyChanged with the caller member name,
            // here "YearId".
            set { Entity.AcademicYearId = value; OnPropertyChanged(); }
        }
        public string Year
        {
            get => Entity.YearName;
            set { Entity.YearName = value; OnPropertyChanged(); }
        }

        public int? TermId
        {
            get => Entity.AcademicTermId;
            set { Entity.AcademicTermId = value; OnPropertyChanged(); }
        }

        public int? TermNumber
        {
            get => Entity.TermNumber;
            set { Entity.TermNumber = value; OnPropertyChanged(); }
        }


        public string EvTitle
        {
            get => Entity.EventTitle;
            set { Entity.EventTitle = value; OnPropertyChanged(); }
        }
        public string EvLocation
        {
            get => Entity.EventLocation;
            set { Entity.EventLocation = value; OnPropertyChanged(); }
        }
        public string EvDetails
        {
            get => Entity.EventDetails;
            set { Entity.EventDetails = value; OnPropertyChanged(); }
        }
        public string EvDate
        {
            get => Entity.EvDate;
            set { Entity.EvDate = value; OnPropertyChanged(); }
        }
        public string EvStartTime
        {
            get => Entity.EventStartTime;
            set { Entity.EventStartTime = value; OnPropertyChanged(); }
        }
        public string EvEndTime
        {
            get => Entity.EventEndTime;
            set { Entity.EventEndTime = value; OnPropertyChanged(); }
        }
        public string EvStatus
        {
            get => Entity.EventStatus;
            set { Entity.EventStatus = value; OnPropertyChanged(); }
        }
        public int? EvNotice
        {
            get => Entity.EventNotification;
            set { Entity.EventNotification = value; OnPropertyChanged(); }
        }
        public string IsArchived
        {
            get => Entity.IsArchived;
            set { Entity.IsArchived = value; OnPropertyChanged(); }
        }
        public DateTime? CreatedAt
        {
            get => Entity.CreatedAt;
            set { Entity.CreatedAt = value; OnPropertyChanged(); }
        }
        public DateTime? UpdatedAt
        {
            get => Entity.UpdatedAt;
            set { Entity.UpdatedAt = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// JsonIgnore keeps these computed display properties out of JSON serialization.
        /// </summary>
        [JsonIgnore]
        public string ShowBox
        {
            get
            {
                // The comparison ignores case, so "No" gives Visible. A null IsArchived, or any
                // text other than yes or no, collapses both this box and ShowRecover.
                if (IsArchived?.ToLower() == "no")
                {
                    return "Visible";
                }
                else
                {
                    return "Collapsed";
                }
            }
        }

        [JsonIgnore]
        public string ShowRecover
        {
            get
            {
                // The mirror of ShowBox: "YES" shows the recover control, and "no" hides it.
                if (IsArchived?.ToLower() == "yes")
                {
                    return "Visible";
                }
                else
                {
                    return "Collapsed";
                }
            }
        }

        partial void OnEditYearChanged(SchoolYearModel value)
        {
            // The returned task is not awaited, so the setter returns before EditTerms and
            // EditTerm are updated.
            LoadEditYearTermsAsync();
        }

        public async Task LoadEditYearTermsAsync()
        {
            // Fetches every term on each year change. Despite its name, this list holds terms, not
            // years.
            var years = (await AppDataHelper.GetAllTermsAsync())
                        .Select(y => new SchoolTermModel(y)).ToList();
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(years);

            var selectedYearId = EditYear?.Id;

            // With no selected year, or a year whose Id is -1, all terms are kept. With
            // EditYear.Id 3, only terms whose YearId is 3 remain.
            var filteredTerms = years.Where(y =>
                selectedYearId.HasValue && selectedYearId != -1
                    ? y.YearId == selectedYearId
                    : true
            ).ToList();

            EditTerms = new ObservableCollection<SchoolTermModel>(filteredTerms);

            // Re-select the current term if it belongs to this year
            EditTerm = EditTerms?.FirstOrDefault(t => t.Id == TermId);
            // EditTerm is first matched against the entity's TermId. If TermId is null or belongs
            // to another year, the first term is used instead. An empty list leaves EditTerm null.
            if (EditTerm == null && EditTerms.Any())
                EditTerm = EditTerms.First();
        }

    }
}
