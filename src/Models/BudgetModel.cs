/*
 * Wraps one SchoolBudget entity so the UI can bind to it and edit it. Each data property reads and
 * writes straight through to that entity and raises its own change notice, plus notices for any
 * display string derived from it. The class also holds UI state, such as visibility strings and
 * the edit dialog's year and term selections. Setting EditYear sets off LoadEditYearTermsAsync,
 * which reloads every term, keeps only those for the chosen year and picks a selected term.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;

namespace SchoolUI.Models
{
    public partial class BudgetModel : ObservableObject
    {
        /// <summary>
        /// Set only in the constructor and never replaced, so every data property below stores its
        /// value on this same entity object.
        /// </summary>
        public SchoolBudget Entity { get; }

        /// <summary>
        /// [ObservableProperty] generates a public Height property whose setter skips equal values
        /// and raises PropertyChanged; the value is kept as the string "46", not as a number.
        /// </summary>
        [ObservableProperty]
        private string height = "46";

        [ObservableProperty]
        private bool isVisible = true;

        /// <summary>
        /// Holds a visibility string ("Visible") rather than a bool, the same form ShowBox and
        /// ShowRecover return.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";

        /// <summary>
        /// Starts as "Collapsed"; nothing in this class changes it.
        /// </summary>
        [ObservableProperty]
        private string isFormOn = "Collapsed";

        // UI Control Properties
        [ObservableProperty]
        private bool showDetails;
        [ObservableProperty]
        private bool showEditForm;
        /// <summary>
        /// Kept apart from BudgetTotal; nothing in this class copies it into the entity.
        /// </summary>
        [ObservableProperty]
        private decimal? editAmount;
        [ObservableProperty]
        private string? editDetails;
        [ObservableProperty]
        private bool isBusy;

        // ================= Dialog Selection State =================
        [ObservableProperty]
        private ObservableCollection<SchoolYearModel>? editYears; // Dropdown source for Years

        /// <summary>
        /// Assigning a different value to the generated EditYear property calls OnEditYearChanged,
        /// which starts a reload of the term lists.
        /// </summary>
        [ObservableProperty]
        private SchoolYearModel? editYear; // The actual Year model selected

        /// <summary>
        /// Replaced as a whole on each load and left unfiltered, unlike EditTerms.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel>? allSchoolTerms; // The master list from DB

        /// <summary>
        /// The subset of AllSchoolTerms that matches EditYear; it becomes a new collection on each
        /// load.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SchoolTermModel>? editTerms; // Dropdown source for Terms

        [ObservableProperty]
        private SchoolTermModel? editTerm; // The actual Term model selected
                                           // ===================================================================

        public BudgetModel(SchoolBudget entity)
        {
            // There is no null check, so a null entity makes every data property throw when it is
            // read or set.
            Entity = entity;
        }

        /// <summary>
        /// Read-only and raises no notice, since it only reads the entity.
        /// </summary>
        public int Id => Entity.Id;
        /// <summary>
        /// A plain auto-property that raises no change notice when set.
        /// </summary>
        public bool IsPlaceholder { get; set; }
        // =========================================================
        // DATA PROPERTIES: Mapping to SchoolBudget Entity
        // =========================================================

        public int? YearId
        {
            get => Entity.AcademicYearId;
            // Like every hand-written setter here, it writes to the entity and then raises the
            // notice even when the value is unchanged, unlike the generated properties, which
            // compare first.
            set
            {
                Entity.AcademicYearId = value;
                OnPropertyChanged(nameof(YearId));
            }
        }

        public string? YearName
        {
            get => Entity.YearName;
            set
            {
                Entity.YearName = value;
                OnPropertyChanged(nameof(YearName));
            }
        }

        /// <summary>
        /// Choosing an EditTerm does not write this value; LoadEditYearTermsAsync only reads it to
        /// restore the selection.
        /// </summary>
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
        /// BudgetTotalFormatted is computed from this value, so the setter raises both names;
        /// without the second notice a binding to the formatted text would stay stale.
        /// </summary>
        public decimal? BudgetTotal
        {
            get => Entity.BudgetTotal;
            set
            {
                Entity.BudgetTotal = value;
                OnPropertyChanged(nameof(BudgetTotal));
                OnPropertyChanged(nameof(BudgetTotalFormatted));
            }
        }

        public string? BudgetDetails
        {
            get => Entity.BudgetDetails;
            set
            {
                Entity.BudgetDetails = value;
                OnPropertyChanged(nameof(BudgetDetails));
            }
        }

        public bool? BudgetLocked
        {
            get => Entity.BudgetLocked;
            set
            {
                Entity.BudgetLocked = value;
                OnPropertyChanged(nameof(BudgetLocked));
            }
        }

        public DateTime? LockedAt
        {
            get => Entity.LockedAt;
            set
            {
                Entity.LockedAt = value;
                OnPropertyChanged(nameof(LockedAt));
            }
        }

        public string? LockReason
        {
            get => Entity.LockReason;
            set
            {
                Entity.LockReason = value;
                OnPropertyChanged(nameof(LockReason));
            }
        }

        public string? BudgetDescription
        {
            get => Entity.BudgetDescription;
            set
            {
                Entity.BudgetDescription = value;
                OnPropertyChanged(nameof(BudgetDescription));
            }
        }

        public decimal? TotalExpensesDisbursed
        {
            get => Entity.TotalExpensesDisbursed;
            set
            {
                Entity.TotalExpensesDisbursed = value;
                OnPropertyChanged(nameof(TotalExpensesDisbursed));
            }
        }

        public decimal? TotalExpensesOutstanding
        {
            get => Entity.TotalExpensesOutstanding;
            set
            {
                Entity.TotalExpensesOutstanding = value;
                OnPropertyChanged(nameof(TotalExpensesOutstanding));
            }
        }

        public decimal? TotalPayrollDisbursed
        {
            get => Entity.TotalPayrollDisbursed;
            set
            {
                Entity.TotalPayrollDisbursed = value;
                OnPropertyChanged(nameof(TotalPayrollDisbursed));
            }
        }

        public decimal? TotalPayrollOutstanding
        {
            get => Entity.TotalPayrollOutstanding;
            set
            {
                Entity.TotalPayrollOutstanding = value;
                OnPropertyChanged(nameof(TotalPayrollOutstanding));
            }
        }

        public decimal? TotalExpenditure
        {
            get => Entity.TotalExpenditure;
            set
            {
                Entity.TotalExpenditure = value;
                OnPropertyChanged(nameof(TotalExpenditure));
                // Raises AmountSpentFormatted as well, because that string is computed from this
                // value.
                OnPropertyChanged(nameof(AmountSpentFormatted));
            }
        }

        public decimal? TotalOutstandingLiabilities
        {
            get => Entity.TotalOutstandingLiabilities;
            set
            {
                Entity.TotalOutstandingLiabilities = value;
                OnPropertyChanged(nameof(TotalOutstandingLiabilities));
            }
        }

        /// <summary>
        /// Stored on the entity, not worked out from BudgetTotal minus TotalExpenditure, so setting
        /// either of those leaves this value unchanged.
        /// </summary>
        public decimal? RemainingBudgetBalance
        {
            get => Entity.RemainingBudgetBalance;
            set
            {
                Entity.RemainingBudgetBalance = value;
                OnPropertyChanged(nameof(RemainingBudgetBalance));
                // Also refreshes AmountBalanceFormatted, which is derived from this value.
                OnPropertyChanged(nameof(AmountBalanceFormatted));
            }
        }

        public decimal? BudgetUtilizationPercentage
        {
            get => Entity.BudgetUtilizationPercentage;
            set
            {
                Entity.BudgetUtilizationPercentage = value;
                OnPropertyChanged(nameof(BudgetUtilizationPercentage));
            }
        }

        public bool? IsOverspent
        {
            get => Entity.IsOverspent;
            set
            {
                Entity.IsOverspent = value;
                OnPropertyChanged(nameof(IsOverspent));
            }
        }

        /// <summary>
        /// Maps to the entity's OverspendAmount, whose name differs from this property's.
        /// </summary>
        public decimal? OverspentAmount
        {
            get => Entity.OverspendAmount;
            set
            {
                Entity.OverspendAmount = value;
                OnPropertyChanged(nameof(OverspentAmount));
            }
        }

        public bool? IsNearLimit
        {
            get => Entity.IsNearLimit;
            set
            {
                Entity.IsNearLimit = value;
                OnPropertyChanged(nameof(IsNearLimit));
            }
        }

        public string? UtilizationLevel
        {
            get => Entity.UtilizationLevel;
            set
            {
                Entity.UtilizationLevel = value;
                OnPropertyChanged(nameof(UtilizationLevel));
            }
        }

        public int? FinancialHealthScore
        {
            get => Entity.FinancialHealthScore;
            set
            {
                Entity.FinancialHealthScore = value;
                OnPropertyChanged(nameof(FinancialHealthScore));
            }
        }

        public decimal? CurrentMonthSpent
        {
            get => Entity.CurrentMonthSpent;
            set
            {
                Entity.CurrentMonthSpent = value;
                OnPropertyChanged(nameof(CurrentMonthSpent));
            }
        }

        public DateTime? ForecastDepletionDate
        {
            get => Entity.ForecastDepletionDate;
            set
            {
                Entity.ForecastDepletionDate = value;
                OnPropertyChanged(nameof(ForecastDepletionDate));
            }
        }

        /// <summary>
        /// "N0" formats with the current culture's group separators and no decimals. For example,
        /// 1234567.6 becomes "1,234,568" under en-US, and null becomes "0". [JsonIgnore] leaves
        /// these derived strings out of JSON output.
        /// </summary>
        [JsonIgnore]
        public string BudgetTotalFormatted => BudgetTotal?.ToString("N0") ?? "0";

        [JsonIgnore]
        public string AmountSpentFormatted => TotalExpenditure?.ToString("N0") ?? "0";

        [JsonIgnore]
        public string AmountBalanceFormatted => RemainingBudgetBalance?.ToString("N0") ?? "0";



        /// <summary>
        /// Kept as a string, not a bool. ShowBox and ShowRecover read it, so the setter raises
        /// their notices too.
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
        /// The test ignores case, so "No" or "no" gives "Visible". A null or any other value, such
        /// as "maybe", gives "Collapsed", and in that case ShowRecover also collapses.
        /// </summary>
        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        /// <summary>
        /// Mirrors ShowBox. For "yes" or "no" exactly one of the two is "Visible"; for any other
        /// value both are "Collapsed".
        /// </summary>
        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

        // ================= Match Logic =================
        /// <summary>
        /// Loads all terms and filters them based on the currently selected year
        /// </summary>
        public async Task LoadEditYearTermsAsync()
        {
            // Fetch all terms from DB using AppDataHelper
            var allTermsFromDb = (await AppDataHelper.GetAllTermsAsync())
                                 .Select(s => new SchoolTermModel(s))
                                 .ToList();

            // Initialize the master collection
            AllSchoolTerms = new ObservableCollection<SchoolTermModel>(allTermsFromDb);

            // Get currently selected Year ID
            int? selectedYearId = EditYear?.Id;

            // Filter terms: If Year is selected and isn't the "Add New" placeholder (-1), match the YearId
            var filteredTerms = allTermsFromDb.Where(b =>
            {
                // -1 marks the "Add New" year, which is treated like no selection. For example, an
                // EditYear with Id 3 keeps only terms whose YearId is 3. If no term matches,
                // EditTerms ends up empty and EditTerm null.
                if (selectedYearId.HasValue && selectedYearId.Value != -1)
                    return b.YearId == selectedYearId.Value;

                // Runs when EditYear is null or the placeholder, so every term from the database
                // is offered.
                return true; // Show all if no year selected yet
            }).ToList();

            // Update the dropdown source
            EditTerms = new ObservableCollection<SchoolUI.Models.SchoolTermModel>(filteredTerms);

            // IMPORTANT: Check if the current EditTerm is actually in the new list.
            // If the record just loaded, TermId will match and it will stay selected.
            EditTerm = EditTerms?.FirstOrDefault(t => t.Id == this.TermId);

            // Fallback: If it's still null and we have items, select the first one
            if (EditTerm == null && EditTerms.Any())
            {
                // Runs when TermId matches no term for the new year, for example after switching
                // years. The first term is selected, but TermId on the entity stays as it was.
                EditTerm = EditTerms.First();
            }
        }

        /// <summary>
        /// CommunityToolkit generates this hook for editYear and calls it after the property value
        /// has actually changed.
        /// </summary>
        partial void OnEditYearChanged(SchoolUI.Models.SchoolYearModel? value)
        {
            // The load is started without being awaited, so the caller goes on at once and errors
            // from the task are not seen here. If EditYear changes again before a load ends, both
            // loads run, and whichever finishes last sets EditTerms and EditTerm.
            _ = LoadEditYearTermsAsync();
        }
    }
}
