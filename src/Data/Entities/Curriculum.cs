/*
 * Carries one curriculum title between the service's JSON and the local Curriculums table, keeping
 * only Id, Title and the two timestamps.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Curriculum
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("title")]
        public string? Title { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
