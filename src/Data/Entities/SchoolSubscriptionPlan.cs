/*
 * Carries one subscription plan between JSON and the UI through System.Text.Json, pairing a type
 * id with a name, billing cycle, price and start and end dates.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class SchoolSubscriptionPlan
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("subscription_type")]
        public int? SubscriptionTypeId { get; set; }

        [JsonPropertyName("plan_name")]
        public string? SubscriptionPlanName { get; set; }

        [JsonPropertyName("billing_cycle")]
        public string? SubscriptionBillingCycle { get; set; }

        /// <summary>
        /// The price is decimal? while the start and end dates are plain strings, so only the price
        /// is parsed on read and the date text passes through unchecked.
        /// </summary>
        [JsonPropertyName("subscription_price")]
        public decimal? SubscriptionPlanAmount { get; set; }

        [JsonPropertyName("start_date")]
        public string? SubscriptionStartDate { get; set; }

        [JsonPropertyName("end_date")]
        public string? SubscriptionEndDate { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
