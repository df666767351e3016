/*
 * Carries one health report about a student for a given school year and term, read from or written
 * to JSON through the keys in the attributes. Ids and their readable names travel side by side,
 * such as school_year beside year_name.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class Healthcare 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("student")] 
    public int? StudentId { get; set; }

    [JsonPropertyName("student_names")] 
    public string? StudentNames { get; set; }

    [JsonPropertyName("school_year")] 
    public int? AcademicYearId { get; set; }

    [JsonPropertyName("year_name")] 
    public string? YearName { get; set; }

    [JsonPropertyName("school_term")] 
    public int? AcademicTermId { get; set; }

    [JsonPropertyName("term_number")] 
    public int? TermNumber { get; set; }

    /// <summary>
    /// The key given_by holds the reporting employee's id, while report_by holds that employee's
    /// names.
    /// </summary>
    [JsonPropertyName("given_by")] 
    public int? ReportByEmployeeId { get; set; }

    [JsonPropertyName("report_by")] 
    public string? ReportByEmployeeNames { get; set; }

    [JsonPropertyName("report")] 
    public string? Report { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
