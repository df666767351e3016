/*
 * Describes one athlete-to-sport assignment as exchanged in JSON, with each property bound to a
 * snake_case key by JsonPropertyName, and is also stored locally through the AthleteSports set of
 * SchoolLocalDbContext. Next to the two nullable ids it carries display text such as names, sport
 * name, grade and photo, so a row can be shown without a join.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class AthleteSport
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("athlete")]
        public int? AthleteId { get; set; }
        [JsonPropertyName("athlete_names")]
        public string? AthleteNames { get; set; }
        [JsonPropertyName("sport")]
        public int? SportId { get; set; }
        [JsonPropertyName("sport_name")]
        public string? SportName { get; set; }
        [JsonPropertyName("position")]
        public string? Position { get; set; }
        /// <summary>
        /// Flags such as is_active and is_deleted arrive as strings, not booleans, so callers
        /// compare text.
        /// </summary>
        [JsonPropertyName("is_active")]
        public string? IsActive { get; set; }
        [JsonPropertyName("athlete_details")]
        public string? AthleteDetails { get; set; }
        [JsonPropertyName("imageURL")]
        public string? AthletePhoto { get; set; }
        [JsonPropertyName("athlete_grade")]
        public string? AthleteGrade { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
