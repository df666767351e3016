/*
 * Carries one student's result for one exam between JSON and the UI through System.Text.Json,
 * linking the student, the exam and the student's class placement by id. Each exam key maps to a
 * member named Task, so the C# names and the JSON names differ throughout. Scores and ratings are
 * plain values with no range checks here.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class StudentExam
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        [JsonPropertyName("exam")]
        public int? TaskId { get; set; }

        [JsonPropertyName("exam_name")]
        public string? TaskName { get; set; }

        /// <summary>
        /// TaskYear is a string while TaskTerm is an int?, and their matching ids follow as
        /// TaskYearId and TaskTermId.
        /// </summary>
        [JsonPropertyName("exam_year")]
        public string? TaskYear { get; set; }

        [JsonPropertyName("exam_term")]
        public int? TaskTerm { get; set; }

        [JsonPropertyName("exam_year_id")]
        public int? TaskYearId { get; set; }

        [JsonPropertyName("exam_term_id")]
        public int? TaskTermId { get; set; }

        [JsonPropertyName("student_class")]
        public int? StudentClassId { get; set; }

        [JsonPropertyName("exam_start")]
        public string? TaskStartDate { get; set; }

        [JsonPropertyName("exam_end")]
        public string? TaskEndDate { get; set; }

        [JsonPropertyName("year_level")]
        public string? TaskYearLevel { get; set; }

        [JsonPropertyName("exam_subject")]
        public string? TaskSubject { get; set; }

        /// <summary>
        /// Score and MaxScore are int?, so a fractional JSON number such as 7.5 fails to bind.
        /// Grade arrives as text and is not derived from them here.
        /// </summary>
        [JsonPropertyName("max_score")]
        public int? MaxScore { get; set; }

        [JsonPropertyName("score")]
        public int? Score { get; set; }

        [JsonPropertyName("grade")]
        public string? Grade { get; set; }

        [JsonPropertyName("performance")]
        public int? Performance { get; set; }

        [JsonPropertyName("effort")]
        public int? Effort { get; set; }

        [JsonPropertyName("behavior")]
        public int? Behavior { get; set; }

        [JsonPropertyName("remarks")]
        public string? Remarks { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
