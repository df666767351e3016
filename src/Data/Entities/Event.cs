/*
 * Describes one scheduled event within a school year and term as a JSON record; the date and the
 * start and end times are separate strings, and nothing here parses them or checks that the end
 * follows the start.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Event
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }

        [JsonPropertyName("school_term")]
        public int? AcademicTermId { get; set; }

        [JsonPropertyName("term_number")]
        public int? TermNumber { get; set; }

        [JsonPropertyName("event_title")]
        public string? EventTitle { get; set; }

        [JsonPropertyName("location")]
        public string? EventLocation { get; set; }

        [JsonPropertyName("details")]
        public string? EventDetails { get; set; }

        /// <summary>
        /// EvDate maps to the short key "date", and the strings here accept any text the source
        /// sends.
        /// </summary>
        [JsonPropertyName("date")]
        public string? EvDate { get; set; }

        [JsonPropertyName("start_time")]
        public string? EventStartTime { get; set; }

        [JsonPropertyName("end_time")]
        public string? EventEndTime { get; set; }

        [JsonPropertyName("event_status")]
        public string? EventStatus { get; set; }

        /// <summary>
        /// EventNotification holds the integer under "notify_before_minutes"; its name and key
        /// differ, so match the payload by the key.
        /// </summary>
        [JsonPropertyName("notify_before_minutes")]
        public int? EventNotification { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
