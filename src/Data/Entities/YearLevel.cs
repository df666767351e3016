/*
 * Carries one year level between the service's JSON and the local YearLevels table: its
 * level_name, a nullable Number, and IsArchived read from is_deleted as text.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class YearLevel
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("level_name")]
        public string? LevelName { get; set; }
        [JsonPropertyName("number")]
        public int? Number { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
