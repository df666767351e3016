/*
 * Carries one exam or task definition for a year and term as JSON, with its type, date range,
 * descriptive text and the year levels it applies to; the date range stays in strings and is not
 * checked here.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Exam
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        /// <summary>
        /// The JSON key "exam_type" fills TaskTypeId, while its name text comes under
        /// "task_type_name".
        /// </summary>
        [JsonPropertyName("exam_type")]
        public int? TaskTypeId { get; set; }

        [JsonPropertyName("task_type_name")]
        public string? TaskTypeName { get; set; }

        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }

        [JsonPropertyName("school_term")]
        public int? AcademicTermId { get; set; }

        [JsonPropertyName("term_number")]
        public int? TermNumber { get; set; }

        /// <summary>
        /// RelatedGrades is a single string while YearLevelIds is a list of ids, and the class does
        /// not keep the two in step.
        /// </summary>
        [JsonPropertyName("related_grades")]
        public string? RelatedGrades { get; set; }

        [JsonPropertyName("summary_details")]
        public string? SummaryDetails { get; set; }

        [JsonPropertyName("description")]
        public string? Description { get; set; }

        [JsonPropertyName("start_date")]
        public string? TaskStart { get; set; }

        [JsonPropertyName("end_date")]
        public string? TaskEnd { get; set; }

        [JsonPropertyName("year_levels")]
        public List<int>? YearLevelIds { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

    }
}
