/*
 * Carries one sport between JSON and the UI through System.Text.Json, pairing coach and assistant
 * ids with the display names sent alongside them.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Sport
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        [JsonPropertyName("coach")]
        public int? CoachId { get; set; }

        [JsonPropertyName("coach_names")]
        public string? CoachNames { get; set; }

        [JsonPropertyName("assistant")]
        public int? AssistantId { get; set; }

        /// <summary>
        /// The key for assistant names is the exact string the serializer matches, so changing it
        /// here without changing the payload leaves AssistantNames null on read.
        /// </summary>
        [JsonPropertyName("assitant_names")]
        public string? AssistantNames { get; set; }

        [JsonPropertyName("team_count")]
        public int? TeamCount { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
