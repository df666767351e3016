/*
 * Carries one staff login account between the service's JSON and the local EmployeePasswords
 * table: a username, the user it belongs to and an assigned flag held as text, with no password
 * value.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class EmployeePassword
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("is_assigned")]
        public string? IsAssigned { get; set; }
        /// <summary>
        /// Filled from staff_member.
        /// </summary>
        [JsonPropertyName("staff_member")]
        public string? Names { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonPropertyName("user_id")]
        public int? UserId { get; set; }
        [JsonPropertyName("username")]
        public string? Username { get; set; }
    }
}
