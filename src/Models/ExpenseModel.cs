/*
 * Wraps an Expense entity for WPF data binding. Most properties read and write straight through to
 * the entity and raise a change notification for their own name. Source-generated observable
 * fields hold UI-only state such as visibility, busy flags and edit-form values. Because the Edit*
 * fields are separate from the entity-backed properties, typing into them leaves Entity unchanged.
 * Read-only helpers turn the string amounts into display text and the archived flag into
 * visibility strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;
using System.Windows.Media;

namespace SchoolUI.Models
{
    public partial class ExpenseModel : ObservableObject
    {
        /// <summary>
        /// Entity is the only store for persisted values, and the wrapper keeps no copies. Writing
        /// to Entity directly changes what the getters return but raises no PropertyChanged, so
        /// bound views keep showing stale values.
        /// </summary>
        public Expense Entity { get; }

        /// <summary>
        /// The CommunityToolkit source generator turns each [ObservableProperty] field into a
        /// public PascalCase property, for example Height, whose setter raises PropertyChanged.
        /// </summary>
        [ObservableProperty]
        private string height = "46";

        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy = false;

        [ObservableProperty]
        private bool showDetails = false;

        [ObservableProperty]
        private bool showEditForm = false;

        // Ui
        [ObservableProperty]
        private SchoolYearModel editYear = null;

        [ObservableProperty]
        private SchoolTermModel editTerm = null;

        [ObservableProperty]
        private BudgetModel editBudget = null;

        [ObservableProperty]
        private string editRecieptImage = null;

        [ObservableProperty]
        private string editRecieptImageButtonText = "Update Reciept Image";

        [ObservableProperty]
        private Color? editRecieptImageButtonColor = Colors.Gray;

        [ObservableProperty]
        private string editExpenseTotal;

        [ObservableProperty]
        private string editExpensePaid;

        [ObservableProperty]
        private string editExpenseDetails;

        /// <summary>
        /// These strings match WPF Visibility names, so a binding converts "Visible" or "Collapsed"
        /// into the enum value.
        /// </summary>
        [ObservableProperty]
        private string isEditing = "Visible";

        [ObservableProperty]
        private string isFormOn = "Collapsed";

        [ObservableProperty]
        private DateTime? editDateIncurred;

        [ObservableProperty]
        private string editDetails;

        public ExpenseModel(Expense entity)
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
                // Using nameof keeps the notified name matched to the property if it is renamed.
                OnPropertyChanged(nameof(YearId));
            }
        }

        public string? Year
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

        public string? ExpenseTotal
        {
            get => Entity.ExpenseTotal;
            set
            {
                Entity.ExpenseTotal = value;
                OnPropertyChanged(nameof(ExpenseTotal));
            }
        }

        public string? ExpensePaid
        {
            get => Entity.ExpensePaid;
            set
            {
                Entity.ExpensePaid = value;
                OnPropertyChanged(nameof(ExpensePaid));
            }
        }

        public string? ExpenseBalance
        {
            get => Entity.ExpenseBalance;
            set
            {
                Entity.ExpenseBalance = value;
                OnPropertyChanged(nameof(ExpenseBalance));
            }
        }

        /// <summary>
        /// JsonIgnore keeps this derived display text out of serialized output.
        /// </summary>
        [JsonIgnore]
        public string ETotalz
        {
            get
            {
                // TryParse uses the current culture. Null, empty or non-numeric text returns "0"
                // instead of throwing.
                if (!decimal.TryParse(ExpenseTotal, out var number))
                    return "0";

                // N0 rounds to whole units with group separators. Under en-US, "1234.56" becomes
                // "1,235".
                return number.ToString("N0");
            }
        }

        [JsonIgnore]
        public string EPaidz
        {
            get
            {
                // Follows the same parse-or-"0" rule as ETotalz, applied to the paid amount.
                if (!decimal.TryParse(ExpensePaid, out var number))
                    return "0";

                return number.ToString("N0");
            }
        }

        [JsonIgnore]
        public string EBalz
        {
            get
            {
                // Follows the same parse-or-"0" rule, applied to the balance. The balance is read
                // from the entity and not computed from the total and paid amounts.
                if (!decimal.TryParse(ExpenseBalance, out var number))
                    return "0";

                return number.ToString("N0");
            }
        }

        public string? ExpenseDetails
        {
            get => Entity.ExpenseDetails;
            set
            {
                Entity.ExpenseDetails = value;
                OnPropertyChanged(nameof(ExpenseDetails));
            }
        }

        public string? RecieptImage
        {
            get => Entity.RecieptImage;
            set
            {
                Entity.RecieptImage = value;
                OnPropertyChanged(nameof(RecieptImage));
            }
        }

        /// <summary>
        /// Rebuilt on each read, and RecieptImage's setter notifies only RecieptImage itself.
        /// </summary>
        public Uri? RecieptImageUri
        {
            get
            {
                if(string.IsNullOrEmpty(RecieptImage))
                    return null;

                // This is plain concatenation with no separator added, so either the base URL or
                // the stored path must supply the slash. The Uri constructor throws if the
                // combined text is not a valid absolute URI.
                return new Uri(Properties.Settings.Default._baseUrl + RecieptImage);
            }
        }

        

        /// <summary>
        /// The date is kept as text here, while the edit form uses the separate DateTime? in
        /// EditDateIncurred.
        /// </summary>
        public string? DateIncurred
        {
            get => Entity.DateIncurred;
            set
            {
                Entity.DateIncurred = value;
                OnPropertyChanged(nameof(DateIncurred));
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

        public int? BudgetId
        {
            get => Entity.BudgetId;
            set
            {
                Entity.BudgetId = value;
                OnPropertyChanged(nameof(BudgetId));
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


        public string? IsArchived
        {
            get => Entity.IsArchived;
            set
            {
                Entity.IsArchived = value;
                OnPropertyChanged(nameof(IsArchived));
            }
        }

        [JsonIgnore]
        public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

        [JsonIgnore]
        public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
    }
}
