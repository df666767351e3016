/*
 * Carries one student's placement in a class for a given year and term between JSON and the UI
 * through System.Text.Json. It holds the linking ids together with the display names sent beside
 * them.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class StudentClass
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }

        [JsonPropertyName("school_term")]
        public int? AcademicTermId { get; set; }

        [JsonPropertyName("term_number")]
        public int? TermNumber { get; set; }

        /// <summary>
        /// ClassId binds to s_class and SubjectId binds to class_subjectid, so neither C# name
        /// matches its key.
        /// </summary>
        [JsonPropertyName("s_class")]
        public int? ClassId { get; set; }

        [JsonPropertyName("class_subjectid")]
        public int? SubjectId { get; set; }

        [JsonPropertyName("class_name")]
        public string? ClassName { get; set; }

        [JsonPropertyName("class_grade")]
        public string? ClassGrade { get; set; }

        [JsonPropertyName("class_teacher")]
        public string? ClassTeacher { get; set; }

        /// <summary>
        /// IsDropped and IsArchived are strings, not bools, so a JSON true or false will not bind
        /// under default options and the values are held as text.
        /// </summary>
        [JsonPropertyName("is_dropped")]
        public string? IsDropped { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
