/*
 * Records one complaint for a school year and term in JSON form, covering who filed it, what it
 * concerns and how it was resolved; the filing and resolution dates stay strings, while only
 * CreatedAt and UpdatedAt are parsed as DateTime.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Complaint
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

        /// <summary>
        /// PersonType and PersonNames are free text, and no id field links the complainant to
        /// another record here.
        /// </summary>
        [JsonPropertyName("person_type")]
        public string? PersonType { get; set; }

        [JsonPropertyName("names")]
        public string? PersonNames { get; set; }

        [JsonPropertyName("subject")]
        public string? Subject { get; set; }

        [JsonPropertyName("date_filed")]
        public string? DateFiled { get; set; }

        [JsonPropertyName("complaint_text")]
        public string? ComplaintDetails { get; set; }

        /// <summary>
        /// IsResolved, ResolutionDetails and DateResolved are set independently, so nothing keeps
        /// them consistent.
        /// </summary>
        [JsonPropertyName("is_resolved")]
        public string? IsResolved { get; set; }

        [JsonPropertyName("resolution_details")]
        public string? ResolutionDetails { get; set; }

        [JsonPropertyName("date_resolved")]
        public string? DateResolved { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
