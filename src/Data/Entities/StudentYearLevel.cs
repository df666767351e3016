/*
 * Links one student to one year level within a school year, between the service's JSON and the
 * local StudentYearLevels table; the ids sit beside display names, and IsCurrentGrade marks the
 * current level as text.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class StudentYearLevel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        /// <summary>
        /// Filled from school_year, paired with the YearName display text.
        /// </summary>
        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("level_name")]
        public string? GradeName { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("is_current_grade")]
        public string? IsCurrentGrade { get; set; }
        /// <summary>
        /// Filled from level; GradeName carries that level's level_name.
        /// </summary>
        [JsonPropertyName("level")]
        public int? LevelId { get; set; }
        [JsonPropertyName("student")]
        public int? StudentId { get; set; }
        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }
    }
}
