/*
 * Carries one scholarship record between JSON and the UI through System.Text.Json, as a plain
 * property bag with no logic.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class SchoolScholarship
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        /// <summary>
        /// Title and ScholarshipDetails bind to the keys name and details, so the C# names differ
        /// from the names in the JSON.
        /// </summary>
        [JsonPropertyName("name")]
        public string? Title { get; set; }

        [JsonPropertyName("details")]
        public string? ScholarshipDetails { get; set; }

        /// <summary>
        /// Amount, the onboard count and the deadline are strings, so they hold the payload text
        /// unparsed.
        /// </summary>
        [JsonPropertyName("amount")]
        public string? Amount { get; set; }

        [JsonPropertyName("eligibility_criteria")]
        public string? EligibilityCreteria { get; set; } 

        [JsonPropertyName("onboard_student_count")]
        public string? OnboardCount { get; set; }

        [JsonPropertyName("application_deadline")]
        public string? Deadline { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
