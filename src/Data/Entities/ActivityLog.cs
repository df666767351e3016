/*
 * Holds one activity-log entry as the service's JSON sends it and as the local database stores it
 * in the ActivityLogs table. Each JsonPropertyName ties a property to a snake_case key, and
 * ModelName with ObjectId point at the record the entry is about.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class ActivityLog
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        /// <summary>
        /// Not nullable and starts empty, so a new entry never holds null here; the model marks
        /// this column required.
        /// </summary>
        [JsonPropertyName("action")]
        public string Action { get; set; } = string.Empty;
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("description")]
        public string? Description { get; set; }
        [JsonPropertyName("extra_data")]
        public string? ExtraData { get; set; }
        [JsonPropertyName("ip_address")]
        public string? IpAddress { get; set; }
        [JsonPropertyName("model_name")]
        public string? ModelName { get; set; }
        [JsonPropertyName("object_id")]
        public string? ObjectId { get; set; }
        [JsonPropertyName("object_repr")]
        public string? ObjectRepr { get; set; }
        [JsonPropertyName("person_names")]
        public string? PersonNames { get; set; }
        /// <summary>
        /// Filled from the actor_details key, not from a key that matches its name.
        /// </summary>
        [JsonPropertyName("actor_details")]
        public string? PersonPost { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonPropertyName("user")]
        public int? UserId { get; set; }
    }
}
