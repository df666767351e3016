/*
 * Carries one admission application between JSON and the UI as a plain property bag for
 * System.Text.Json, with each property bound to its key by JsonPropertyName. The class holds no
 * logic, so checks on status, dates or links happen wherever the object is used. Most members are
 * nullable, so a payload that omits a key or sends null still deserializes and leaves that member
 * null.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class SchoolApplication
    {
        /// <summary>
        /// Id is a non-nullable int: a missing key leaves 0, and an explicit JSON null makes the
        /// serializer throw a JsonException.
        /// </summary>
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("school")]
        public int? SchoolId { get; set; }

        [JsonPropertyName("uds")]
        public Guid Uds { get; set; }

        [JsonPropertyName("application_number")]
        public string? ApplicationNumber { get; set; }

        [JsonPropertyName("applicant_name")]
        public string? ApplicantName { get; set; }

        /// <summary>
        /// The birth date and interview date are kept as unparsed text, while the timestamps below
        /// are DateTime, so parse them before comparing or sorting.
        /// </summary>
        [JsonPropertyName("date_of_birth")]
        public string? DateOfBirth { get; set; }

        [JsonPropertyName("gender")]
        public string? Gender { get; set; }

        [JsonPropertyName("email")]
        public string? Email { get; set; }

        [JsonPropertyName("phone")]
        public string? Phone { get; set; }

        [JsonPropertyName("address")]
        public string? Address { get; set; }

        [JsonPropertyName("guardian_name")]
        public string? GuardianName { get; set; }

        [JsonPropertyName("guardian_phone")]
        public string? GuardianPhone { get; set; }

        [JsonPropertyName("guardian_email")]
        public string? GuardianEmail { get; set; }

        [JsonPropertyName("applying_for_class")]
        public string? ApplyingForClass { get; set; }

        [JsonPropertyName("previous_school")]
        public string? PreviousSchool { get; set; }

        [JsonPropertyName("lastReportCardURL")]
        public string? LastReportCardURL { get; set; }

        [JsonPropertyName("bCertURL")]
        public string? BirthCertificateURL { get; set; }

        [JsonPropertyName("passPhotoURL")]
        public string? PassportPhotoURL { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        [JsonPropertyName("review_notes")]
        public string? ReviewNotes { get; set; }

        [JsonPropertyName("interview_date")]
        public string? InterviewDate { get; set; }

        /// <summary>
        /// IsArchived is carried under the key is_deleted and is a string, not a bool, so a JSON
        /// true or false will not bind here under default options.
        /// </summary>
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("submitted_at")]
        public DateTime? SubmittedAt { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
