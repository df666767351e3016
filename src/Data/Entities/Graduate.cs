/*
 * Records one graduation for a student in a school year and year level as JSON; GraduationDate is
 * parsed as a DateTime, while the program, honors, certificate number and remarks are text.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Graduate
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        [JsonPropertyName("year_level")]
        public int? YearLevelId { get; set; }

        [JsonPropertyName("level_name")]
        public string? LevelName { get; set; }

        /// <summary>
        /// GraduationDate needs an ISO 8601 date string or null under "graduation_date", and other
        /// formats fail to bind.
        /// </summary>
        [JsonPropertyName("graduation_date")]
        public DateTime? GraduationDate { get; set; }

        [JsonPropertyName("program_completed")]
        public string? ProgramCompleted { get; set; }

        [JsonPropertyName("honors")]
        public string? Honors { get; set; }

        [JsonPropertyName("certification_number")]
        public string? CertificateNumber { get; set; }

        [JsonPropertyName("remarks")]
        public string? Remarks { get; set; }
        /// <summary>
        /// GraduationStatus is the only field with a default: an object built in code, or read from
        /// JSON with no "graduation_status" key, holds "Confirmed", and a JSON string replaces it.
        /// </summary>
        [JsonPropertyName("graduation_status")]
        public string GraduationStatus { get; set; } = "Confirmed";

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
