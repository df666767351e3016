/*
 * Maps one club record to and from JSON through the JsonPropertyName keys, pairing the patron's id
 * with a names string and keeping schedule and status values as plain text.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Club
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("name")]
        public string? Name { get; set; }

        /// <summary>
        /// PatronId and PatronNames are separate fields; setting one does not update the other.
        /// </summary>
        [JsonPropertyName("patron")]
        public int? PatronId { get; set; }

        [JsonPropertyName("patron_names")]
        public string? PatronNames { get; set; }

        [JsonPropertyName("club_type")]
        public string? Type { get; set; }

        /// <summary>
        /// StudentsCount and MaxMembers are independent values, and no member limit is enforced in
        /// this class.
        /// </summary>
        [JsonPropertyName("members_count")]
        public int? StudentsCount { get; set; }

        [JsonPropertyName("slogan")]
        public string? Slogan { get; set; }

        [JsonPropertyName("meeting_day")]
        public string? MeetingDay { get; set; }

        [JsonPropertyName("meeting_time")]
        public string? MeetingTime { get; set; }

        [JsonPropertyName("meeting_location")]
        public string? MeetingLocation { get; set; }

        [JsonPropertyName("max_members")]
        public int? MaxMembers { get; set; }

        /// <summary>
        /// The "is_active" flag is a string, so it holds whatever text is sent rather than a bool.
        /// </summary>
        [JsonPropertyName("is_active")]
        public string? Active { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }

    }
}
