/*
 * Carries one school year between JSON and the UI through System.Text.Json, with its term count,
 * countdown, dates and current flag.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class SchoolYear
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("terms_count")]
        public int? YearTermsCount { get; set; }

        [JsonPropertyName("count_down")]
        public int? YearCountDown { get; set; }

        [JsonPropertyName("name")]
        public string? YearName { get; set; }

        /// <summary>
        /// The start and end dates stay as text and IsCurrent is a string rather than a bool, so
        /// comparisons need parsing first.
        /// </summary>
        [JsonPropertyName("start_date")]
        public string? YearStartDate { get; set; }

        [JsonPropertyName("end_date")]
        public string? YearEndDate { get; set; }

        [JsonPropertyName("is_current")]
        public string? IsCurrent { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
