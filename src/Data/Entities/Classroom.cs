/*
 * Carries one room record in the JSON shape the attributes name, and its seat figures are plain
 * fields: nothing here derives RemainingSeats or CapacityStatus from RoomCapacity and
 * OccupiedSeats, so they can disagree if set separately.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Classroom
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("room_name")]
        public string? RoomName { get; set; }

        [JsonPropertyName("capacity")]
        public int? RoomCapacity { get; set; }

        [JsonPropertyName("room_type")]
        public int? RoomTypeId { get; set; }

        [JsonPropertyName("classroom_type_name")]
        public string? ClassRoomTypeName { get; set; }

        [JsonPropertyName("occupied_seats")]
        public int? OccupiedSeats { get; set; }

        [JsonPropertyName("remaining_seats")]
        public int? RemainingSeats { get; set; }

        /// <summary>
        /// The key "over_capacity" maps to CapacityStatus as an int?, so it expects a JSON number
        /// or null, not a boolean.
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
