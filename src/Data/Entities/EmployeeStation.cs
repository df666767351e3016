/*
 * Places one employee in a department and position for JSON exchange, carrying each id alongside
 * its name string.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class EmployeeStation
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("employee")]
        public int? EmployeeId { get; set; }

        [JsonPropertyName("employee_names")]
        public string? EmployeeNames { get; set; }

        [JsonPropertyName("department")]
        public int? DepartmentId { get; set; }

        [JsonPropertyName("department_name")]
        public string? DepartmentName { get; set; }

        /// <summary>
        /// The key "position_title" holds a numeric id, not a title; the title text arrives under
        /// "position_name".
        /// </summary>
        [JsonPropertyName("position_title")]
        public int? PositionId { get; set; }

        [JsonPropertyName("position_name")]
        public string? PositionName { get; set; }

        /// <summary>
        /// Salary stays a string, so any arithmetic on it needs parsing first; nothing here does
        /// that.
        /// </summary>
        [JsonPropertyName("salary")]
        public string? Salary { get; set; }

        [JsonPropertyName("detail")]
        public string? SummaryDetails { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
