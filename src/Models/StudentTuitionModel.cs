/*
 * Wraps a StudentTuition entity as an observable view model for bindings. Each data property reads
 * and writes straight through to Entity and raises a change notification. Generated observable
 * fields hold per-row UI state and an edit buffer for a payment. Typing a paid amount into that
 * buffer recomputes the buffered balance from the stored paid and balance strings, and caps the
 * payment at their sum.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System;
using System.Text.Json.Serialization;
using System.Windows;

namespace SchoolUI.Models
{
    public partial class StudentTuitionModel : ObservableObject
    {

        /// <summary>
        /// Set once by the constructor, and every data property below reads and writes this object.
        /// </summary>
        public StudentTuition Entity { get; }

        [ObservableProperty] private bool showEditTuitionForm = false;

        [ObservableProperty] private bool isBusy = false;

        [ObservableProperty] private bool isVisible = true;
        [ObservableProperty] private TuitionModel? editTuition = null; //For tuition Edit object
        [ObservableProperty]

        private int? editTuitionAmountPaid;
        /// <summary>
        /// Runs after the generated EditTuitionAmountPaid setter stores a changed value. A null
        /// entry counts as 0. AmountPaid and AmountBalance are parsed as decimals and truncated to
        /// int, and null or unparsable text counts as 0. Example: "300" and "200.75" give a total
        /// of 500. Entering 350 sets the balance buffer to 150, while entering 600 caps the payment
        /// at 500, sets the balance to 0 and shows a warning.
        /// </summary>
        partial void OnEditTuitionAmountPaidChanged(int? value)
        {
            int paid = value ?? 0;
            int currentPaid;
            currentPaid = decimal.TryParse(AmountPaid, out var parsedPaid) ? (int)parsedPaid : 0;
            int currentBal;
            currentBal = decimal.TryParse(AmountBalance, out var parsedBal) ? (int)parsedBal : 0;
            int expectedTotal = currentPaid + currentBal;
            if (paid > expectedTotal)
            {
                // Setting the property here re-enters this handler with the capped value, which
                // takes the else branch and also computes a balance of 0.
                EditTuitionAmountPaid = expectedTotal;
                EditTuitionAmountBal = 0;
                // Invoke runs the modal warning on the UI thread and returns only after it is
                // dismissed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(
                      $"Can’t pay more than {expectedTotal}",
                      "Oops",
                      MessageBoxButton.OK,
                      MessageBoxImage.Warning
                      );
                });
            }
            else
            {
                EditTuitionAmountBal = expectedTotal - paid;
            }

        }
        /// <summary>
        /// Written only by the paid-amount handler above, and never copied to Entity in this class.
        /// </summary>
        [ObservableProperty]
        private int? editTuitionAmountBal;

        public StudentTuitionModel(StudentTuition entity)
        {

            Entity = entity;
        }

        public int Id => Entity.Id;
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
        public int? TuitionId
        {
            get => Entity.TuitionId;
            set
            {
                Entity.TuitionId = value;
                OnPropertyChanged(nameof(TuitionId));
            }
        }
        public string? TuitionName
        {
            get => Entity.TuitionName;
            set
            {
                Entity.TuitionName = value;
                OnPropertyChanged(nameof(TuitionName));
            }
        }
        /// <summary>
        /// The entity stores amounts as text, so the payment handler parses them and treats
        /// non-numeric text as 0.
        /// </summary>
        public string? AmountPaid
        {
            get => Entity.AmountPaid;
            set
            {
                Entity.AmountPaid = value;
                OnPropertyChanged(nameof(AmountPaid));
            }
        }
        public string? AmountBalance
        {
            get => Entity.AmountBalance;
            set
            {
                Entity.AmountBalance = value;
                OnPropertyChanged(nameof(AmountBalance));
            }
        }
        public string? ExpectedAmount
        {
            get => Entity.ExpectedAmount;
            set
            {
                Entity.ExpectedAmount = value;
                OnPropertyChanged(nameof(ExpectedAmount));
            }
        }
        public string? RelatedYear
        {
            get => Entity.RelatedYear;
            set
            {
                Entity.RelatedYear = value;
                OnPropertyChanged(nameof(RelatedYear));
            }
        }

        public int? RelatedTerm
        {
            get => Entity.RelatedTerm;
            set
            {
                Entity.RelatedTerm = value;
                OnPropertyChanged(nameof(RelatedTerm));
            }
        }

        public string? StudentCurrentGrade
        {
            get => Entity.StudentCurrentGrade;
            set
            {
                Entity.StudentCurrentGrade = value;
                OnPropertyChanged(nameof(StudentCurrentGrade));
            }
        }

        public string? RelatedTuitionGrades
        {
            get => Entity.RelatedTuitionGrades;
            set
            {
                Entity.RelatedTuitionGrades = value;
                OnPropertyChanged(nameof(RelatedTuitionGrades));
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
        /// Excluded from JSON. The box is collapsed only when IsArchived is "yes" in any case, and
        /// null or any other text keeps it visible. ShowRecover is the exact opposite, so exactly
        /// one of the two is visible.
        /// </summary>
        [JsonIgnore]
        public Visibility ShowBox => IsArchived?.ToLower() == "yes" ? Visibility.Collapsed : Visibility.Visible;
        [JsonIgnore]
        public Visibility ShowRecover => IsArchived?.ToLower() == "yes" ? Visibility.Visible : Visibility.Collapsed;
    }
}
