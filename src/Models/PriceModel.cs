/*
 * Wraps a PricingPlan entity for data binding, forwarding name, amount, billing cycle, timestamps
 * and archive status to it and notifying on each set. Selection is broadcast through a static
 * event, so one subscriber learns which instance was picked among all of them. PlanPrice prefixes
 * Amount with a dollar sign, so "25" gives "$25", and a blank Amount gives null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public partial class PriceModel : ObservableObject
    {
        public PricingPlan Entity { get; }


        [ObservableProperty]
        private bool isVisible = true;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isSelectedPrice;

        public static event Action<PriceModel>? OnSelected;

        /// <summary>
        /// The generated hook runs after a change, and only a change to true raises the event. The
        /// toolkit skips equal values, so setting true twice raises it once.
        /// </summary>
        partial void OnIsSelectedPriceChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                OnSelected?.Invoke(this);
            }
        }

        public PriceModel(PricingPlan entity)
        {
            Entity = entity;
        }

            // Expose properties via entity
        
        public int Id => Entity.Id;
        public string Name
        {
            get => Entity.Name;
            set { Entity.Name = value; OnPropertyChanged(); }
        }

        public string Amount
        {
            get => Entity.Amount;
            set { Entity.Amount = value; OnPropertyChanged(); }
        }
        

        public string BCycle
        {
            get => Entity.BCycle;
            set { Entity.BCycle = value; OnPropertyChanged(); }
        }

        

         // Computed properties
        [JsonIgnore]
        public string? PlanPrice => !string.IsNullOrWhiteSpace(Amount) ? $"${Amount}" : null;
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

        public string? IsArchived
        {
            get => Entity.IsArchived;
            set { Entity.IsArchived = value; OnPropertyChanged(); }
        }
    }
}
