/*
 * Links one student to one scholarship type for a school year and term, with the amount, date
 * range, active state and notes, as exchanged in JSON. Each link carries a nullable id next to its
 * display text.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class Scholarship 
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

    [JsonPropertyName("student")] 
    public int? StudentId { get; set; }

    [JsonPropertyName("student_names")] 
    public string? StudentNames { get; set; }

    [JsonPropertyName("scholarship_type")] 
    public int? ScholarshipId { get; set; }

    [JsonPropertyName("scholarship_name")] 
    public string? ScholarshipName { get; set; }

    /// <summary>
    /// The amount is a nullable decimal, so it can be summed directly, and a missing key leaves it
    /// null rather than zero.
    /// </summary>
    [JsonPropertyName("scholarship_amount")] 
    public decimal? ScholarshipAmount { get; set; }

    /// <summary>
    /// The dates go through the built-in DateTime reader, which accepts ISO 8601 text. Neither date
    /// is required, and nothing checks that the start comes before the end.
    /// </summary>
    [JsonPropertyName("start_date")] 
    public DateTime? StartDate { get; set; }

    [JsonPropertyName("end_date")] 
    public DateTime? EndDate { get; set; }

    [JsonPropertyName("active")] 
    public string? Active { get; set; }

    [JsonPropertyName("notes")] 
    public string? Notes { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
