/*
 * Carries one tuition charge for a school year and term between the service's JSON and the local
 * Tuitions table.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Tuition
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        /// <summary>
        /// Filled from school_term; TermNumber and YearName give the readable term and year.
        /// </summary>
        [JsonPropertyName("school_term")]
        public int? AcademicTermId { get; set; }
        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("name")]
        public string? Name { get; set; }
        /// <summary>
        /// Filled from tuition_grades as a single text value.
        /// </summary>
        [JsonPropertyName("tuition_grades")]
        public string? RelatedGrades { get; set; }
        [JsonPropertyName("term_number")]
        public int? TermNumber { get; set; }
        /// <summary>
        /// The amount stays as the text the service sent, unlike the decimal balances elsewhere, so
        /// it must be parsed before any sum.
        /// </summary>
        [JsonPropertyName("total_amount")]
        public string? TotalAmount { get; set; }
        [JsonPropertyName("tuition_description")]
        public string? TuitionDescription { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }
    }
}
