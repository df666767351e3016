/*
 * Carries one student's transport assignment between JSON and the UI through System.Text.Json,
 * linking a student id and a transportation id with the vehicle, driver and route text sent beside
 * them.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class StudentTransportation
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("student")]
        public int? StudentId { get; set; }

        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }

        [JsonPropertyName("transportation")]
        public int? TransportationId { get; set; }

        /// <summary>
        /// VehicleNumber, Driver, Contacts, PickUp and DropOff bind to car_number, driver_names,
        /// driver_contacts, pickup_location and dropoff_location, so search by key when tracing a
        /// field.
        /// </summary>
        [JsonPropertyName("car_number")]
        public string? VehicleNumber { get; set; }

        [JsonPropertyName("driver_names")]
        public string? Driver { get; set; }

        [JsonPropertyName("driver_contacts")]
        public string? Contacts { get; set; }

        [JsonPropertyName("pickup_location")]
        public string? PickUp { get; set; }

        [JsonPropertyName("dropoff_location")]
        public string? DropOff { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
