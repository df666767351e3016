/*
 * Carries one term of a school year between JSON and the UI through System.Text.Json, linked to
 * its year by id and also carrying the year name for display.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class SchoolTerm
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }

        /// <summary>
        /// TermNumber is a non-nullable int, unlike its neighbours: a missing key leaves 0 and a
        /// JSON null throws a JsonException.
        /// </summary>
        [JsonPropertyName("term_number")]
        public int TermNumber { get; set; }

        [JsonPropertyName("count_down")]
        public int? DaysRemaining { get; set; }

        [JsonPropertyName("start_date")]
        public string? TermStartDate { get; set; }

        [JsonPropertyName("end_date")]
        public string? TermEndDate { get; set; }

        /// <summary>
        /// IsCurrent is a string rather than a bool, so it holds the flag text as sent.
        /// </summary>
        [JsonPropertyName("is_current")]
        public string? IsCurrent { get; set; }

        [JsonPropertyName("summary")]
        public string? Summary { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
