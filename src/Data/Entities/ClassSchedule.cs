/*
 * Holds one weekly schedule slot as read from or written to JSON by System.Text.Json, each
 * property bound by its JsonPropertyName key rather than its C# name.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class ClassSchedule
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        /// <summary>
        /// The key "class_instance" fills ClassId; a missing or null value leaves it null, unlike
        /// Id, which becomes 0.
        /// </summary>
        [JsonPropertyName("class_instance")]
        public int? ClassId { get; set; }

        [JsonPropertyName("class_name")]
        public string? ClassName { get; set; }

        [JsonPropertyName("period")]
        public int? PeriodId { get; set; }

        [JsonPropertyName("period_name")]
        public string? PeriodName { get; set; }

        [JsonPropertyName("period_time")]
        public string? PeriodTime { get; set; }

        [JsonPropertyName("day_of_week")]
        public string? Day { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
