/*
 * Carries one athlete record between the service's JSON and the local Athletes table, linked to a
 * student through StudentId; several properties read keys with other names, such as current_grade
 * for AthleteGrade and imageURL for Photo.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Athlete
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        /// <summary>
        /// Age, Height and Weight arrive as text here, unlike the whole-number Age of Employee and
        /// Parent.
        /// </summary>
        [JsonPropertyName("age")]
        public string? Age { get; set; }
        [JsonPropertyName("current_grade")]
        public string? AthleteGrade { get; set; }
        [JsonPropertyName("athlete_names")]
        public string? AthleteNames { get; set; }
        [JsonPropertyName("athlete_sports_display")]
        public string? AthleteSports { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("height")]
        public string? Height { get; set; }
        /// <summary>
        /// Reads the service's is_deleted key and keeps it as text, not as a bool.
        /// </summary>
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("imageURL")]
        public string? Photo { get; set; }
        [JsonPropertyName("student")]
        public int? StudentId { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonPropertyName("weight")]
        public string? Weight { get; set; }
    }
}
