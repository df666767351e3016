/*
 * Carries one staff attendance record for a date, tied to an employee, a school year and a term,
 * between the service's JSON and the local WorkPresences table.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class WorkPresence
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("school_term")]
        public int? AcademicTermId { get; set; }
        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        /// <summary>
        /// Parsed as a DateTime, while TimeIn and TimeOut stay as text.
        /// </summary>
        [JsonPropertyName("date")]
        public DateTime? Date { get; set; }
        [JsonPropertyName("employee")]
        public int? EmployeeId { get; set; }
        [JsonPropertyName("employee_names")]
        public string? EmployeeNames { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("notes")]
        public string? Notes { get; set; }
        /// <summary>
        /// Not nullable and starts empty, so a new record holds empty text rather than null; the
        /// model marks this column required.
        /// </summary>
        [JsonPropertyName("status")]
        public string Status { get; set; } = string.Empty;
        [JsonPropertyName("term_number")]
        public int? TermNumber { get; set; }
        /// <summary>
        /// Kept as the text the service sent; no parsing happens here.
        /// </summary>
        [JsonPropertyName("time_in")]
        public string? TimeIn { get; set; }
        [JsonPropertyName("time_out")]
        public string? TimeOut { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }
    }
}
