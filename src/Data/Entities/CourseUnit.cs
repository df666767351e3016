/*
 * Carries one course unit between the service's JSON and the local CourseUnits table; SubjectId
 * points to a Subject and SubjectName carries that subject's name alongside the id.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class CourseUnit
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        /// <summary>
        /// Reads is_active as text, the same way IsArchived reads is_deleted.
        /// </summary>
        [JsonPropertyName("is_active")]
        public string? Active { get; set; }
        [JsonPropertyName("code")]
        public string? Code { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("credit_units")]
        public int? CreditUnits { get; set; }
        [JsonPropertyName("description")]
        public string? Description { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("name")]
        public string? Name { get; set; }
        [JsonPropertyName("subject")]
        public int? SubjectId { get; set; }
        /// <summary>
        /// The key is subjectname, with no underscore.
        /// </summary>
        [JsonPropertyName("subjectname")]
        public string? SubjectName { get; set; }
        /// <summary>
        /// Filled from units_count.
        /// </summary>
        [JsonPropertyName("units_count")]
        public int? Units { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
