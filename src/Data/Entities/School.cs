/*
 * Combines a school's profile, such as its name, curriculum, contacts, motto and badge, with
 * summary figures for students, attendance, fees, staff, exams, library, events, scholarships and
 * applications. All of these are mapped to JSON keys by the attributes. The profile fields are
 * nullable strings or ids, while the figures are non-nullable ints and decimals.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class School 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("school_name")] 
    public string? SchoolName { get; set; }

    [JsonPropertyName("school_curriculum")] 
    public int? SchoolCurriculumId { get; set; }

    [JsonPropertyName("school_curriculum_name")] 
    public string? SchoolCurriculumName { get; set; }

    [JsonPropertyName("country")] 
    public string? Country { get; set; }

    [JsonPropertyName("school_email")] 
    public string? SchoolEmail { get; set; }

    [JsonPropertyName("school_domain")] 
    public string? SchoolDomain { get; set; }

    [JsonPropertyName("phone")] 
    public string? Phone { get; set; }

    [JsonPropertyName("phone_two")] 
    public string? PhoneTwo { get; set; }

    /// <summary>
    /// The key credentials_page_password maps to AdminPass; renaming the property keeps the JSON
    /// contract as long as the attribute stays.
    /// </summary>
    [JsonPropertyName("credentials_page_password")] 
    public string? AdminPass { get; set; }

    [JsonPropertyName("po_box")] 
    public string? PoBox { get; set; }

    [JsonPropertyName("school_address")] 
    public string? SchoolAddress { get; set; }

    [JsonPropertyName("school_motto")] 
    public string? SchoolMotto { get; set; }

    [JsonPropertyName("badge")] 
    public string? Badge { get; set; }

    /// <summary>
    /// Each count is a non-nullable int, so a key the JSON omits reads as 0, which cannot be told
    /// apart from a real zero. A JSON null for one of these counts makes System.Text.Json throw.
    /// </summary>
    [JsonPropertyName("active_studs")] 
    public int ActiveStuds { get; set; }

    [JsonPropertyName("current_term_new_students_count")] 
    public int CurrentTermNewStudentsCount { get; set; }

    [JsonPropertyName("students_present_today")] 
    public int StudentsPresentToday { get; set; }

    [JsonPropertyName("students_absent_today")] 
    public int StudentsAbsentToday { get; set; }

    /// <summary>
    /// The fee totals are decimals, unlike the text money fields in other entities, so they add
    /// directly; for example, 1200.50 collected plus a 300 balance gives 1500.50.
    /// </summary>
    [JsonPropertyName("term_fee_total_collected")] 
    public decimal TermFeeTotalCollected { get; set; }

    [JsonPropertyName("term_fee_total_balance")] 
    public decimal TermFeeTotalBalance { get; set; }

    [JsonPropertyName("staff_count")] 
    public int StaffCount { get; set; }

    [JsonPropertyName("upcoming_exams")] 
    public int UpcomingExams { get; set; }

    [JsonPropertyName("library_overdue")] 
    public int LibraryOverdue { get; set; }

    [JsonPropertyName("events_this_month")] 
    public int EventsThisMonth { get; set; }

    [JsonPropertyName("graduated_this_year")] 
    public int GraduatedThisYear { get; set; }

    [JsonPropertyName("students_on_scholarships")] 
    public int StudentsOnScholarships { get; set; }

    [JsonPropertyName("pending_applications")] 
    public int PendingApplications { get; set; }

    /// <summary>
    /// The keys ending in _sc give a breakdown by student status, and nothing here requires the
    /// status counts to add up to AllStudents.
    /// </summary>
    [JsonPropertyName("all_sc")] 
    public int AllStudents { get; set; }

    [JsonPropertyName("active_sc")] 
    public int ActiveStudents { get; set; }

    [JsonPropertyName("ejected_sc")] 
    public int EjectedStudents { get; set; }

    [JsonPropertyName("terminated_sc")] 
    public int TerminatedStudents { get; set; }

    [JsonPropertyName("dropped_sc")] 
    public int DroppedStudents { get; set; }

    [JsonPropertyName("expelled_sc")] 
    public int ExpelledStudents { get; set; }

    [JsonPropertyName("archived_sc")] 
    public int ArchivedStudents { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
