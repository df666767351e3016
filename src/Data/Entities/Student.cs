/*
 * Carries one student record between JSON and the UI through System.Text.Json, covering identity,
 * contacts, placement and summaries of attendance, performance and fees. The class holds no logic,
 * so the summaries and the full name arrive as sent and are not derived from the other members.
 * Only IsDeleted has a starting value, which applies both to new objects and to payloads that omit
 * its key.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Student
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        /// <summary>
        /// The school, year and term keys are the short forms schlid, yrid and trmid, unlike the
        /// school_year style of other entities, so each must be matched exactly as written.
        /// </summary>
        [JsonPropertyName("schlid")]
        public int? SchoolId { get; set; }

        [JsonPropertyName("yrid")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("trmid")]
        public int? AcademicTermId { get; set; }

        [JsonPropertyName("first_name")]
        public string? FirstName { get; set; }

        [JsonPropertyName("middle_name")]
        public string? MiddleName { get; set; }

        [JsonPropertyName("last_name")]
        public string? LastName { get; set; }

        [JsonPropertyName("other_name")]
        public string? OtherName { get; set; }

        /// <summary>
        /// Names binds to get_full_name and is not built from the first, middle, last and other
        /// names above, so changing those leaves Names unchanged.
        /// </summary>
        [JsonPropertyName("get_full_name")]
        public string? Names { get; set; }

        [JsonPropertyName("gender")]
        public string? Gender { get; set; }

        [JsonPropertyName("date_of_birth")]
        public string? DateOfBirth { get; set; }

        [JsonPropertyName("age")]
        public int? Age { get; set; }

        [JsonPropertyName("id_number")]
        public string? IdNumber { get; set; }

        [JsonPropertyName("house")]
        public string? House { get; set; }

        [JsonPropertyName("photo")]
        public string? PhotoPath { get; set; }

        [JsonPropertyName("home_address")]
        public string? HomeAddress { get; set; }

        [JsonPropertyName("emergency_email_address")]
        public string? EmergencyEmailAddress { get; set; }

        [JsonPropertyName("emergency_phone_number_one")]
        public string? EmergencyPhoneNumberOne { get; set; }

        [JsonPropertyName("emergency_phone_number_two")]
        public string? EmergencyPhoneNumberTwo { get; set; }

        [JsonPropertyName("status")]
        public string? Status { get; set; }

        /// <summary>
        /// Attendance, growth and exam-average values are strings, so percentages stay as text.
        /// TotalBalanceDue is decimal? while HasBalance is a string, and nothing here keeps the two
        /// consistent.
        /// </summary>
        [JsonPropertyName("current_year_attendance_percentage")]
        public string? CurrentYearAtttendance { get; set; }

        [JsonPropertyName("current_term_attendance_percentage")]
        public string? CurrentTermAtttendance { get; set; }

        [JsonPropertyName("attendance_growth_year")]
        public string? AttendanceGrowthYear { get; set; }

        [JsonPropertyName("attendance_growth_term")]
        public string? AttendanceGrowthTerm { get; set; }

        [JsonPropertyName("performance_growth_year")]
        public string? PerformanceGrowthYear { get; set; }

        [JsonPropertyName("performance_growth_term")]
        public string? PerformanceGrowthTerm { get; set; }

        [JsonPropertyName("total_balance_due")]
        public decimal? TotalBalanceDue { get; set; }

        [JsonPropertyName("current_year_exam_average")]
        public string? CurrentYearExamAverage { get; set; }

        [JsonPropertyName("current_term_exam_average")]
        public string? CurrentTermExamAverage { get; set; }

        [JsonPropertyName("has_balance")]
        public string? HasBalance { get; set; }

        [JsonPropertyName("current_grade")]
        public string? CurrentGrade { get; set; }

        [JsonPropertyName("year")]
        public string? RegistrationYear { get; set; }

        /// <summary>
        /// RegistrationYear is text while RegistrationTerm is an int?, so under default options a
        /// JSON string for the term, or a number for the year, fails to bind.
        /// </summary>
        [JsonPropertyName("term")]
        public int? RegistrationTerm { get; set; }

        [JsonPropertyName("streamid")]
        public int? StreamId { get; set; }

        [JsonPropertyName("stream_name")]
        public string? StreamName { get; set; }

        /// <summary>
        /// Defaults to "No": a payload without is_deleted keeps that value, and a newly built
        /// Student sends it. An explicit JSON null still overwrites it with null.
        /// </summary>
        [JsonPropertyName("is_deleted")]
        public string? IsDeleted { get; set; } = "No";

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
