/*
 * Represents a student's membership in one club as a JSON record, with ids for the club and the
 * student plus their name strings and a role text.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class ClubMembership
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("club")]
        public int? ClubId { get; set; }

        [JsonPropertyName("club_name")]
        public string? ClubName { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        [JsonPropertyName("role")]
        public string? Role { get; set; }

        [JsonPropertyName("club_type")]
        public string? ClubType { get; set; }

        /// <summary>
        /// JoinedAt is parsed as a DateTime, so "joined_at" must be an ISO 8601 date string or
        /// null.
        /// </summary>
        [JsonPropertyName("joined_at")]
        public DateTime? JoinedAt { get; set; }

        /// <summary>
        /// IsActive and IsArchived are separate strings, and this class does not relate one to the
        /// other.
        /// </summary>
        [JsonPropertyName("is_active")]
        public string? IsActive { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
