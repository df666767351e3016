/*
 * Records one exit permission issued to a student within a school year and term, as exchanged in
 * JSON; it names both the student and the issuing employee by id and by text.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class ExitPermission
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }

        [JsonPropertyName("school_term")]
        public int? AcademicTermId { get; set; }

        [JsonPropertyName("term_number")]
        public int? TermNumber { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        [JsonPropertyName("issued_by")]
        public int? IssuingEmployeeId { get; set; }

        [JsonPropertyName("issuer_names")]
        public string? IssuingEmployeeNames { get; set; }

        /// <summary>
        /// Expiration and Status are plain strings; no code here compares the expiration with the
        /// current time or changes Status.
        /// </summary>
        [JsonPropertyName("expiration")]
        public string? Expiration { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        /// <summary>
        /// SlipReasons is bound to the singular key "reason", as one string however many reasons it
        /// holds.
        /// </summary>
        [JsonPropertyName("reason")]
        public string? SlipReasons { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
