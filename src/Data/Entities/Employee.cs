/*
 * Carries one staff member between the service's JSON and the local Employees table. The separate
 * name parts sit beside the combined Names value the service supplies, and Age sits beside the
 * birth date; nothing here derives one value from the other.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Employee
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("age")]
        public int? Age { get; set; }
        /// <summary>
        /// The birth date stays as the text the service sent and is not parsed to a DateTime.
        /// </summary>
        [JsonPropertyName("date_of_birth")]
        public string? BirthDate { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("email_address")]
        public string? Email { get; set; }
        [JsonPropertyName("first_name")]
        public string? FirstName { get; set; }
        [JsonPropertyName("gender")]
        public string? Gender { get; set; }
        /// <summary>
        /// Filled from home_address.
        /// </summary>
        [JsonPropertyName("home_address")]
        public string? Home { get; set; }
        [JsonPropertyName("id_number")]
        public string? IdNumber { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("last_name")]
        public string? LastName { get; set; }
        [JsonPropertyName("middle_name")]
        public string? MiddleName { get; set; }
        /// <summary>
        /// Read from the names key as sent, not built from FirstName, MiddleName, LastName and
        /// OtherName.
        /// </summary>
        [JsonPropertyName("names")]
        public string? Names { get; set; }
        [JsonPropertyName("other_name")]
        public string? OtherName { get; set; }
        [JsonPropertyName("phone_number_one")]
        public string? PhoneOne { get; set; }
        [JsonPropertyName("phone_number_two")]
        public string? PhoneTwo { get; set; }
        [JsonPropertyName("photo")]
        public string? Photo { get; set; }
        [JsonPropertyName("status")]
        public string? Status { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
