/*
 * Carries one vehicle between the service's JSON and the local Transportations table, with its
 * driver given by id and by name.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Transportation
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("capacity")]
        public int? Capacity { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        /// <summary>
        /// Filled from driver, an employee id.
        /// </summary>
        [JsonPropertyName("driver")]
        public int? DriverEmployeeId { get; set; }
        [JsonPropertyName("driver_names")]
        public string? DriverNames { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        /// <summary>
        /// Capacity, RemainingSeats and VehicleStudentsCount all come from the service and none is
        /// computed from the others here, so 30 seats with 12 onboarded shows 18 remaining only if
        /// the service sent 18.
        /// </summary>
        [JsonPropertyName("remaining_seats")]
        public int? RemainingSeats { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        [JsonPropertyName("vehicle_number")]
        public string? VehicleNumber { get; set; }
        [JsonPropertyName("onboarded_students")]
        public int? VehicleStudentsCount { get; set; }
    }
}
