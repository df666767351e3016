/*
 * Carries one student's score for one course unit within a student exam, between the service's
 * JSON and the local UnitMarks table.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class UnitMark
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("course_unitname")]
        public string? CourseUnitName { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("credit_units")]
        public int? CreditUnits { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("max_score")]
        public int? MaxScore { get; set; }
        /// <summary>
        /// Filled from course_unit; CourseUnitName, CreditUnits and Units describe that unit as
        /// sent.
        /// </summary>
        [JsonPropertyName("course_unit")]
        public int? RelatedCourseUnitId { get; set; }
        [JsonPropertyName("student_exam")]
        public int? RelatedStudentExamId { get; set; }
        /// <summary>
        /// Score and MaxScore are both nullable whole numbers; nothing here checks Score against
        /// MaxScore.
        /// </summary>
        [JsonPropertyName("score")]
        public int? Score { get; set; }
        [JsonPropertyName("units_count")]
        public int? Units { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
