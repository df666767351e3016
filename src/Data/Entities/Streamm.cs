/*
 * Carries one stream within a level between JSON and the UI through System.Text.Json, with its
 * capacity, teacher, level and seat counts.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Streamm
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("stream_name")]
        public string? StreamName { get; set; }

        [JsonPropertyName("capacity")]
        public int? StreamCapacity { get; set; }

        /// <summary>
        /// The keys teacherid and levelid have no underscore, unlike the snake_case keys around
        /// them, and must be matched exactly as written.
        /// </summary>
        [JsonPropertyName("teacherid")]
        public int? TeacherId { get; set; }

        [JsonPropertyName("teacher_names")]
        public string? TeacherNames { get; set; }

        [JsonPropertyName("levelid")]
        public int? LevelId { get; set; }

        [JsonPropertyName("level_name")]
        public string? LevelName { get; set; }

        [JsonPropertyName("occupied_seats")]
        public int? OccupiedSeats { get; set; }

        [JsonPropertyName("remaining_seats")]
        public int? RemainingSeats { get; set; }

        /// <summary>
        /// CapacityStatus binds to over_capacity and is an int?, not a bool, so it holds whatever
        /// number the payload sends. Seat counts are not recomputed from capacity here.
        /// </summary>
        [JsonPropertyName("over_capacity")]
        public int? CapacityStatus { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
