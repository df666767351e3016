/*
 * Holds one student's attendance mark for a single date, linked to school year, term and grade by
 * nullable ids paired with their display names, bound to JSON keys by JsonPropertyName and kept
 * locally in the Attendances set.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Attendance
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

        [JsonPropertyName("year_level")]
        public int? GradeId { get; set; }

        [JsonPropertyName("grade_name")]
        public string? GradeName { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        /// <summary>
        /// The date is kept as the raw JSON string rather than a DateTime, so any sorting or
        /// comparison depends on its text format.
        /// </summary>
        [JsonPropertyName("date")]
        public string? AttendanceDate { get; set; }

        [JsonPropertyName("attendance_status")]
        public string? AttendanceStatus { get; set; }

        [JsonPropertyName("absence_reason")]
        public string? AbsenceReason { get; set; }

        /// <summary>
        /// The JSON key is_deleted lands in IsArchived, as text.
        /// </summary>
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
