/*
 * Describes a taught class as a grade, subject, teacher, classroom and stream, each given as a
 * nullable id plus its display name. Properties are bound to JSON keys, and the type is stored
 * locally in the Classes set.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Class
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("year_level")]
        public int? GradeId { get; set; }
        /// <summary>
        /// The JSON key grade feeds this name, while year_level feeds the id above.
        /// </summary>
        [JsonPropertyName("grade")]
        public string? GradeName { get; set; }
        [JsonPropertyName("subject")]
        public int? SubjectId { get; set; }
        [JsonPropertyName("subject_name")]
        public string? SubjectName { get; set; }
        [JsonPropertyName("class_teacher")]
        public int? ClassTeacherId { get; set; }
        [JsonPropertyName("teacher_names")]
        public string? TeacherNames { get; set; }
        [JsonPropertyName("classroom")]
        public int? ClassroomId { get; set; }
        [JsonPropertyName("room_name")]
        public string? RoomName { get; set; }
        [JsonPropertyName("class_name")]
        public string? ClassName { get; set; }
        /// <summary>
        /// The JSON key here is streamid, with no underscore, unlike the other keys.
        /// </summary>
        [JsonPropertyName("streamid")]
        public int? StreamId { get; set; }
        [JsonPropertyName("stream_name")]
        public string? StreamName { get; set; }
        /// <summary>
        /// The course-unit count, names and ids arrive as three independent fields. Names and ids
        /// are each a single string, and nothing here keeps them consistent with the count.
        /// </summary>
        [JsonPropertyName("course_units_count")]
        public int? CourseUnitsCount { get; set; }
        [JsonPropertyName("course_units_names")]
        public string? CourseUnitsNames { get; set; }
        [JsonPropertyName("course_unit_ids")]
        public string? CourseUnitsIds { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
