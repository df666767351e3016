/*
 * Wraps a Payroll entity for a WPF view: most properties read and write straight through to the
 * entity and raise a change notification, and the formatted properties parse its string amounts
 * for display. A second set of generated observable properties holds edit-form state, meaning
 * lookup lists of years, terms, budgets, employees and employee stations plus the selected item in
 * each. Selecting an edit year reloads the terms and budgets, and selecting an edit employee
 * reloads the stations. Each loader fetches every record through AppDataHelper, filters by the
 * current selection, and preselects the entry whose id matches the entity, falling back to the
 * first entry.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;

namespace SchoolUI.Models
{
    public partial class PayrollModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// The instance passed to the constructor; every pass-through setter below writes into it
        /// at once, so edits land on this object as they happen.
        /// </summary>
        public Payroll Entity { get; }

        public PayrollModel(Payroll entity)
        {
            Entity = entity;
        }

        /// <summary>
        /// Read-only and never notified, since nothing in this class changes the entity's id.
        /// </summary>
        public int Id => Entity.Id;

        public int? EmployeeId
        {
            get => Entity.EmployeeId;
            set
            {
                Entity.EmployeeId = value;
                OnPropertyChanged(nameof(EmployeeId));
            }
        }

        public string EmployeeNames
        {
            get => Entity.EmployeeNames;
            set
            {
                Entity.EmployeeNames = value;
                OnPropertyChanged(nameof(EmployeeNames));
            }
        }

        /// <summary>
        /// Exposed as YearId but backed by the entity's AcademicYearId, so bindings and entity use
        /// different names for the same value.
        /// </summary>
        public int? YearId
        {
            get => Entity.AcademicYearId;
            set { Entity.AcademicYearId = value; OnPropertyChanged(nameof(YearId)); }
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

        /// <summary>
        /// Backed by RelatedBudgetId; LoadEditYearBudgetAsync uses this value to preselect the
        /// matching budget.
        /// </summary>
        public int? BudgetId
        {
            get => Entity.RelatedBudgetId;
            set
            {
                Entity.RelatedBudgetId = value;
                OnPropertyChanged(nameof(BudgetId));
            }
        }

        public string BudgetDetails
        {
            get => Entity.RelatedBudgetDetails;
            set
            {
                Entity.RelatedBudgetDetails = value;
                OnPropertyChanged(nameof(BudgetDetails));
            }
        }

        /// <summary>
        /// LoadEditEmployeeStationsAsync matches station ids against this value when it preselects
        /// EditPosition.
        /// </summary>
        public int? EmployeePostId
        {
            get => Entity.EmployeePostId;
            set
            {
                Entity.EmployeePostId = value;
                OnPropertyChanged(nameof(EmployeePostId));
            }
        }

        public string EmployeePostDetails
        {
            get => Entity.EmployeePostDetails;
            set
            {
                Entity.EmployeePostDetails = value;
                OnPropertyChanged(nameof(EmployeePostDetails));
            }
        }

        public int? EmployeePostPositionId
        {
            get => Entity.EmployeePostPositionId;
            set
            {
                Entity.EmployeePostPositionId = value;
                OnPropertyChanged(nameof(EmployeePostPositionId));
            }
        }

        public int? EmployeePostDepartmentId
        {
            get => Entity.EmployeePostDepartmentId;
            set
            {
                Entity.EmployeePostDepartmentId = value;
                OnPropertyChanged(nameof(EmployeePostDepartmentId));
            }
        }

        /// <summary>
        /// Kept as a string, like the amounts below; SalaryFormatted parses it for display.
        /// </summary>
        public string EmployeePositionSalary
        {
            get => Entity.EmployeePositionSalary;
            set
            {
                Entity.EmployeePositionSalary = value;
                OnPropertyChanged(nameof(EmployeePositionSalary));
            }
        }

        public string AmountPaid
        {
            get => Entity.AmountPaid;
            set
            {
                Entity.AmountPaid = value;
                OnPropertyChanged(nameof(AmountPaid));
            }
        }

        public string AmountBalance
        {
            get => Entity.AmountBalance;
            set
            {
                Entity.AmountBalance = value;
                OnPropertyChanged(nameof(AmountBalance));
            }
        }

        [JsonIgnore]
        public string PaidFormatted
        {
            get
            {
                // Computed on each read from AmountPaid; a null or unparsable value shows as "0".
                // Parsing and grouping follow the current culture, and N0 rounds to whole units,
                // so "1234.6" reads as "1,235" under a comma-grouping culture.
                if (!decimal.TryParse(AmountPaid, out decimal value))
                    return "0";
                return value.ToString("N0");
            }
        }

        [JsonIgnore]
        public string BalanceFormatted
        {
            get
            {
                // Same parsing and rounding as PaidFormatted, applied to AmountBalance.
                if (!decimal.TryParse(AmountBalance, out decimal value))
                    return "0";
                return value.ToString("N0");
            }
        }

        public string Month
        {
            get => Entity.Month;
            set
            {
                Entity.Month = value;
                OnPropertyChanged(nameof(Month));
            }
        }

        public string IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
                // ShowBox and ShowRecover are derived from IsArchived, so both must be
                // re-announced here or a bound view keeps showing the old visibility.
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

        /// <summary>
        /// The source generator turns each [ObservableProperty] field into a public property (here
        /// Height) that raises change notification when set.
        /// </summary>
        [ObservableProperty]
        private string height = "46";


        public string SalaryFormatted
        {
            get
            {
                // A salary of "2500000" returns "2,500,000" under a comma-grouping culture; null
                // or text that is not a number returns "0".
                if (!decimal.TryParse(EmployeePositionSalary, out decimal value))
                    return "0";

                return value.ToString("N0");
            }
        }

        /// <summary>
        /// Plain auto-properties, not tied to Entity and without change notification; the
        /// attributes only rename them to pos_id and dep_id in JSON.
        /// </summary>
        [JsonPropertyName("pos_id")]
        public int? PosId { get; set; }

        [JsonPropertyName("dep_id")]
        public int? DepId { get; set; }

        [JsonIgnore]
        public string ShowBox
        {
            get
            {
                // Visible only when IsArchived equals "no" in any letter case; null or any other
                // text collapses the box. The result strings match WPF Visibility names.
                if (IsArchived?.ToLower() != "no")
                    return "Collapsed";
                return "Visible";
            }
        }

        [JsonIgnore]
        public string ShowRecover
        {
            get
            {
                // Mirror of ShowBox keyed on "yes", so a value that is neither "yes" nor "no"
                // collapses both.
                if (IsArchived?.ToLower() != "yes")
                    return "Collapsed";
                return "Visible";
            }
        }

        [ObservableProperty]
        private bool showDetails;
        [ObservableProperty]
        private bool showEditForm;
        [ObservableProperty]
        private string editAmount;
        [ObservableProperty]
        private string editMonth;
        [ObservableProperty]
        private bool isVisible = true;
        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private string editDetails;

        /// <summary>
        /// Like isFormOn below, this holds a Visibility name as a string rather than a bool.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";

        [ObservableProperty]
        private string isFormOn = "Collapsed";
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel> editYears;

        /// <summary>
        /// Assigning a different year runs OnEditYearChanged, which reloads EditTerms and
        /// EditBudgets for that year.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel editYear;

        /// <summary>
        /// Holds every term from the last load, before the year filter is applied.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> allSchoolTerms;

        [ObservableProperty]
        private ObservableCollection<SchoolTermModel> editTerms;

        [ObservableProperty]
        private SchoolTermModel editTerm;

        [ObservableProperty]
        private ObservableCollection<EmployeeModel> editEmployees;

        /// <summary>
        /// Assigning a different employee runs OnEditEmployeeChanged, which reloads the station
        /// lists.
        /// </summary>
        [ObservableProperty]
        private EmployeeModel editEmployee;

        /// <summary>
        /// Holds every budget from the last load; EditBudgets is the year-filtered subset.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<BudgetModel> allEditBudgets;

        [ObservableProperty]
        private ObservableCollection<BudgetModel> editBudgets;

        [ObservableProperty]
        private BudgetModel editBudget;

        /// <summary>
        /// Holds every employee station from the last load; EditEmployeeStations is the subset for
        /// EditEmployee.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<EmployeeStationModel> allEditEmployeeStations;

        [ObservableProperty]
        private ObservableCollection<EmployeeStationModel> editEmployeeStations;

        [ObservableProperty]
        private EmployeeStationModel editPosition;

        /// <summary>
        /// Rebuilds both station lists and picks EditPosition; it reads EditEmployee and
        /// EmployeePostId, so it should run after those are set.
        /// </summary>
        public async Task LoadEditEmployeeStationsAsync()
        {
            var employeeStations = await AppDataHelper
                .GetAllEmployeeStationsAsync();

            var models = employeeStations
                .Select(s => new EmployeeStationModel(s))
                .ToList();

            AllEditEmployeeStations =
                new ObservableCollection<EmployeeStationModel>(models);

            // ---------------------------------------------------------
            // LOAD ONLY STATIONS FOR SELECTED EMPLOYEE
            // ---------------------------------------------------------
            int? selectedEmployeeId = EditEmployee?.Id;
            // A missing employee or an id of -1 disables the filter. With EditEmployee.Id = 7 only
            // stations whose EmployeeId is 7 remain, while -1 keeps them all.
            var filteredTerms = models
                .Where(b =>
                    selectedEmployeeId == null ||
                    selectedEmployeeId == -1 ||
                    b.EmployeeId == selectedEmployeeId)
                .ToList();

            // A new collection is assigned instead of editing the old one, so the generated setter
            // raises one change notification for the whole list.
            EditEmployeeStations =
                new ObservableCollection<EmployeeStationModel>(
                    filteredTerms);

            // ---------------------------------------------------------
            // PRESELECT POSITION
            // ---------------------------------------------------------
            EditPosition =
                EditEmployeeStations?.FirstOrDefault(t =>
                    t.Id == EmployeePostId);

            // ---------------------------------------------------------
            // FALLBACK
            // ---------------------------------------------------------
            if (EditPosition == null &&
                EditEmployeeStations.Any())
            {
                // When no station matches EmployeePostId, the first filtered station is chosen; an
                // empty list leaves EditPosition null.
                EditPosition =
                    EditEmployeeStations.First();
            }
        }

        /// <summary>
        /// Same pattern for terms: filter by EditYear, then preselect by TermId.
        /// </summary>
        public async Task LoadEditYearTermsAsync()
        {
            var SchoolTerms = await AppDataHelper
                .GetAllTermsAsync();

            var models = SchoolTerms
                .Select(s => new SchoolTermModel(s))
                .ToList();

            AllSchoolTerms =
                new ObservableCollection<SchoolTermModel>(models);

            // ---------------------------------------------------------
            // LOAD ONLY TERMS FOR SELECTED YEAR
            // ---------------------------------------------------------
            int? selectedYearId = EditYear?.Id;

            // With EditYear.Id = 3 only terms whose YearId is 3 stay; a null year or -1 lists
            // every term.
            var filteredTerms = models
                .Where(b =>
                    selectedYearId == null ||
                    selectedYearId == -1 ||
                    b.YearId == selectedYearId)
                .ToList();

            EditTerms =
                new ObservableCollection<SchoolTermModel>(
                    filteredTerms);

            // ---------------------------------------------------------
            // PRESELECT TERM
            // ---------------------------------------------------------
            EditTerm =
                EditTerms?.FirstOrDefault(t =>
                    t.Id == TermId);

            // ---------------------------------------------------------
            // FALLBACK
            // ---------------------------------------------------------
            if (EditTerm == null &&
                EditTerms.Any())
            {
                // Falls back to the first term of the year when TermId matches none; with no terms
                // EditTerm stays null.
                EditTerm =
                    EditTerms.First();
            }
        }

        /// <summary>
        /// Same pattern for budgets: filter by EditYear, then preselect by BudgetId.
        /// </summary>
        public async Task LoadEditYearBudgetAsync()
        {
            var budgets = await AppDataHelper
                .GetAllBudgetsAsync();

            var models = budgets
                .Select(s => new BudgetModel(s))
                .ToList();

            AllEditBudgets =
                new ObservableCollection<BudgetModel>(models);

            // ---------------------------------------------------------
            // LOAD ONLY BUDGETS FOR SELECTED YEAR
            // ---------------------------------------------------------
            int? selectedYearId = EditYear?.Id;

            // Uses the same year rule as the term filter, so terms and budgets always describe the
            // same year.
            var filteredBudgets = models
                .Where(b =>
                    selectedYearId == null ||
                    selectedYearId == -1 ||
                    b.YearId == selectedYearId)
                .ToList();

            EditBudgets =
                new ObservableCollection<BudgetModel>(
                    filteredBudgets);

            // ---------------------------------------------------------
            // PRESELECT PAID BUDGET
            // ---------------------------------------------------------
            EditBudget =
                EditBudgets?.FirstOrDefault(t =>
                    t.Id == BudgetId);

            // ---------------------------------------------------------
            // FALLBACK
            // ---------------------------------------------------------
            if (EditBudget == null &&
                EditBudgets.Any())
            {
                // Falls back to the first budget of the year when BudgetId matches none; with no
                // budgets EditBudget stays null.
                EditBudget =
                    EditBudgets.First();
            }
        }

        partial void OnEditYearChanged(SchoolYearModel value)
        {
            // Both loads start without awaiting, so this handler returns at once and the two run
            // concurrently; they set separate properties, so either may finish first. A null year
            // also triggers them, and the lists then show all records.
            _ = LoadEditYearTermsAsync();
            _ = LoadEditYearBudgetAsync();
        }

        partial void OnEditEmployeeChanged(EmployeeModel value)
        {
            // Started without awaiting; each employee change fetches all stations again rather
            // than filtering the stored AllEditEmployeeStations.
            _ = LoadEditEmployeeStationsAsync();
        }
    }
}
