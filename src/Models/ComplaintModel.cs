/*
 * Wraps a Complaint entity for data binding. Each pass-through property writes straight to the
 * entity and raises change notifications, including notifications for derived display strings that
 * depend on it. A separate set of generated Edit* properties holds form state, and nothing in this
 * class copies those values back to the entity. Assigning EditYear reloads the term list, filters
 * it to that year and selects the term that matches the entity's TermId.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace SchoolUI.Models
{
    public partial class ComplaintModel : ObservableObject
    {
        /// <summary>
        /// Backing record for every pass-through property below, so setting one of them changes
        /// this shared entity at once rather than a copy.
        /// </summary>
        public Complaint Entity { get; }

        /// <summary>
        /// The source generator turns each of these fields into a public notifying property, and it
        /// calls an On&lt;Name&gt;Changed partial method when one is declared, as OnEditYearChanged
        /// is below.
        /// </summary>
        [ObservableProperty]
        private bool isVisible = true;
        [ObservableProperty]
        private string height = "46";
        [ObservableProperty]
        private bool showDetails;
        [ObservableProperty]
        private bool showEditForm;
        [ObservableProperty]
        private bool isBusy;
        [ObservableProperty]
        private string editPersonType;
        [ObservableProperty]
        private string editPersonNames;
        [ObservableProperty]
        private string editSubject;
        [ObservableProperty]
        private DateTime? editFiledDate;
        [ObservableProperty]
        private string editComplaintDetails;
        [ObservableProperty]
        private bool editIsResolved;
        /// <summary>
        /// Takes the clock time at the moment the model is constructed, not the time the form is
        /// opened.
        /// </summary>
        [ObservableProperty]
        private DateTime? editResolvedDate = DateTime.Now;
        [ObservableProperty]
        private string editResolutionDetails;
        /// <summary>
        /// Visibility is stored as the strings "Visible" and "Collapsed". Editing starts visible
        /// and the form starts collapsed.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";
        [ObservableProperty]
        private string isFormOn = "Collapsed";
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel>? editYears;
        /// <summary>
        /// Setting this through the generated property runs OnEditYearChanged, which rebuilds
        /// EditTerms and EditTerm.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel? editYear;
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel>? allSchoolTerms;
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel>? editTerms;
        [ObservableProperty]
        private SchoolTermModel? editTerm;

        public ComplaintModel(Complaint entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;
        public int? YearId
        {
            get => Entity.AcademicYearId;
            set
            {
                Entity.AcademicYearId = value;
                OnPropertyChanged(nameof(YearId));
            }
        }
        public string Year
        {
            get => Entity.YearName;
            set
            {
                Entity.YearName = value;
                OnPropertyChanged(nameof(Year));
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
        public int? TermNumber
        {
            get => Entity.TermNumber;
            set
            {
                Entity.TermNumber = value;
                OnPropertyChanged(nameof(TermNumber));
            }
        }
        public string PersonType
        {
            get => Entity.PersonType;
            set
            {
                Entity.PersonType = value;
                OnPropertyChanged(nameof(PersonType));
            }
        }
        public string PersonNames
        {
            get => Entity.PersonNames;
            set
            {
                Entity.PersonNames = value;
                OnPropertyChanged(nameof(PersonNames));
            }
        }
        public string Subject
        {
            get => Entity.Subject;
            set
            {
                Entity.Subject = value;
                OnPropertyChanged(nameof(Subject));
            }
        }
        public string DateFiled
        {
            get => Entity.DateFiled;
            set
            {
                Entity.DateFiled = value;
                OnPropertyChanged(nameof(DateFiled));
            }
        }
        public string ComplaintDetails
        {
            get => Entity.ComplaintDetails;
            set
            {
                Entity.ComplaintDetails = value;
                OnPropertyChanged(nameof(ComplaintDetails));
            }
        }
        /// <summary>
        /// Raises StatusColor as well, because that property is computed from this value and would
        /// otherwise show a stale colour.
        /// </summary>
        public string IsResolved
        {
            get => Entity.IsResolved;
            set
            {
                Entity.IsResolved = value;
                OnPropertyChanged(nameof(IsResolved));
                OnPropertyChanged(nameof(StatusColor));
            }
        }
        /// <summary>
        /// The comparison is exact and case-sensitive, so "yes", "YES" or null all give OrangeRed.
        /// </summary>
        public string StatusColor => IsResolved == "Yes" ? "LightGreen" : "OrangeRed";
        public string ResolutionDetails
        {
            get => Entity.ResolutionDetails;
            set
            {
                Entity.ResolutionDetails = value;
                OnPropertyChanged(nameof(ResolutionDetails));
            }
        }
        public string DateResolved
        {
            get => Entity.DateResolved;
            set
            {
                Entity.DateResolved = value;
                OnPropertyChanged(nameof(DateResolved));
            }
        }
        /// <summary>
        /// ShowBox and ShowRecover are derived from this value, so the setter raises notifications
        /// for them too.
        /// </summary>
        public string IsArchived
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


        [JsonIgnore]
        public string ShowBox
        {
            get
            {
                // Lower-cases the value first, so "No" and "NO" both match. A null IsArchived
                // makes the comparison false, and any value other than yes or no collapses both
                // ShowBox and ShowRecover.
                return IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
            }
        }
        [JsonIgnore]
        public string ShowRecover
        {
            get
            {
                return IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
            }
        }

        /// <summary>
        /// Fetches every term and keeps the full wrapped list in AllSchoolTerms. It then builds the
        /// year-filtered EditTerms list and picks the selected term from it.
        /// </summary>
        public async Task LoadEditYearTermsAsync()
        {
            var allTerms = (await AppDataHelper.GetAllTermsAsync())
                .Select(s => new SchoolTermModel(s)).ToList();
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(allTerms);

            // Filter by current EditYear if one is selected
            var selectedYearId = EditYear?.Id;
            // A null EditYear or an Id of -1 disables filtering and keeps all terms. For example,
            // EditYear.Id 3 keeps only the terms whose YearId is 3.
            var filtered = allTerms
                .Where(t => selectedYearId == null || selectedYearId == -1 || t.YearId == selectedYearId)
                .ToList();
            EditTerms = new ObservableCollection<SchoolTermModel>(filtered);

            // Set the bound EditTerm to the one matching current TermId
            EditTerm = EditTerms?.FirstOrDefault(t => t.Id == TermId);
            // If TermId is not in the filtered list, the first term is chosen instead. An empty
            // list leaves EditTerm null.
            if (EditTerm == null && EditTerms.Any())
                EditTerm = EditTerms.First();
        }

        partial void OnEditYearChanged(SchoolYearModel? value)
        {
            // The returned task is discarded, so the year setter returns before the terms arrive
            // and EditTerms updates when the fetch completes.
            _ = LoadEditYearTermsAsync();
        }
    }
}
