/*
 * Carries one subject between the service's JSON and the local Subjects table, tied to a
 * department by DepartmentId with DepartmentName alongside.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Subject
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("department")]
        public int? DepartmentId { get; set; }
        [JsonPropertyName("department_name")]
        public string? DepartmentName { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        /// <summary>
        /// Filled from subject_name.
        /// </summary>
        [JsonPropertyName("subject_name")]
        public string? Name { get; set; }
        /// <summary>
        /// Filled from units_count; UnitsDetails holds the units as one text value.
        /// </summary>
        [JsonPropertyName("units_count")]
        public int? NumberOfUnits { get; set; }
        [JsonPropertyName("units_details")]
        public string? UnitsDetails { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
