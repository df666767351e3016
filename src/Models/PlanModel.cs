/*
 * Wraps a subscription plan entity for binding, and each property writes through to the entity and
 * raises a notification. IsActive and IsActiveColor are derived from the start and end date
 * strings and are recomputed on every read, so the two date setters also announce them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public class PlanModel(SchoolSubscriptionPlan entity) : ObservableObject
    {
        public SchoolSubscriptionPlan Entity { get; } = entity;
      
        public int Id => Entity.Id;

        /// <summary>
        /// Exposes the entity's SubscriptionTypeId under the name SubscriptionId.
        /// </summary>
        public int? SubscriptionId
        {
            get => Entity.SubscriptionTypeId;
            set
            {
                Entity.SubscriptionTypeId = value;
                OnPropertyChanged();
            }
        }

        public string? SubscriptionPlanName
        {
            get => Entity.SubscriptionPlanName;
            set
            {
                Entity.SubscriptionPlanName = value;
                OnPropertyChanged();
            }
        }
        public string? SubscriptionBillingCycle
        {
            get => Entity.SubscriptionBillingCycle;
            set
            {
                Entity.SubscriptionBillingCycle = value;
                OnPropertyChanged();
            }
        }
        public decimal? SubscriptionPlanAmount
        {
            get => Entity.SubscriptionPlanAmount;
            set
            {
                Entity.SubscriptionPlanAmount = value;
                OnPropertyChanged();
            }
        }
        public string? SubscriptionStartDate
        {
            get => Entity.SubscriptionStartDate;
            set
            {
                Entity.SubscriptionStartDate = value;
                OnPropertyChanged();
                // IsActive and IsActiveColor are not stored, so without these calls bound views
                // would keep showing the old status after a date edit.
                OnPropertyChanged(nameof(IsActive));
                OnPropertyChanged(nameof(IsActiveColor));
            }
        }
        public string? SubscriptionEndDate
        {
            get => Entity.SubscriptionEndDate;
            set
            {
                Entity.SubscriptionEndDate = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsActive));
                OnPropertyChanged(nameof(IsActiveColor));
            }
        }

        public string IsActive
        {
            get
            {
                // Both strings must parse with DateTime.TryParse under the current culture. A
                // null, empty or unparsable date on either side gives No.
                if (DateTime.TryParse(Entity.SubscriptionStartDate, out var startDate) &&
                   DateTime.TryParse(Entity.SubscriptionEndDate, out var endDate))
                {
                    // Only calendar dates are compared, and both ends are inclusive. A plan that
                    // starts and ends today is Yes, one that ended yesterday is No, and one with
                    // its start after its end is never Yes. The result depends on the current day,
                    // and no notification is raised when the day changes.
                    var today = DateTime.Now.Date;
                    return (today >= startDate.Date && today <= endDate.Date) ? "Yes" : "No";
                }
                return "No";
            }
        }
      
        public System.Windows.Media.Brush IsActiveColor
        {
            get
            {
                // Green when IsActive is Yes and Red otherwise, so every No case, parse failures
                // included, shows Red.
                return IsActive == "Yes" ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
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
    }
}
