/*
 * Carries one student's tuition charge between JSON and the UI through System.Text.Json, linking a
 * student id and a tuition id with the amounts and grades sent beside them.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class StudentTuition
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        [JsonPropertyName("tuition")]
        public int? TuitionId { get; set; }

        [JsonPropertyName("tuition_name")]
        public string? TuitionName { get; set; }

        /// <summary>
        /// The paid, balance and expected amounts are strings, not decimals, so they must be parsed
        /// before any arithmetic. Nothing here keeps the balance equal to expected minus paid.
        /// </summary>
        [JsonPropertyName("amount_paid")]
        public string? AmountPaid { get; set; }

        [JsonPropertyName("amount_balance")]
        public string? AmountBalance { get; set; }

        [JsonPropertyName("tuition_expected")]
        public string? ExpectedAmount { get; set; }

        [JsonPropertyName("related_year")]
        public string? RelatedYear { get; set; }

        /// <summary>
        /// RelatedYear is text and RelatedTerm is an int?, matching the registration year and term
        /// pair on Student.
        /// </summary>
        [JsonPropertyName("related_term")]
        public int? RelatedTerm { get; set; }

        [JsonPropertyName("student_current_grade")]
        public string? StudentCurrentGrade { get; set; }

        [JsonPropertyName("related_tuition_grades")]
        public string? RelatedTuitionGrades { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
