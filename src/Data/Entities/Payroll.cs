/*
 * Describes one payroll entry for an employee in a school year, term and month, tied to a budget
 * and a position, as exchanged in JSON. Each linked record appears as a nullable id plus a text
 * field for display. The position also brings its own position id and department id.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class Payroll 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("employee")] 
    public int? EmployeeId { get; set; }

    [JsonPropertyName("employee_names")] 
    public string? EmployeeNames { get; set; }

    [JsonPropertyName("school_year")] 
    public int? AcademicYearId { get; set; }

    [JsonPropertyName("year_name")] 
    public string? YearName { get; set; }

    [JsonPropertyName("school_term")] 
    public int? AcademicTermId { get; set; }

    [JsonPropertyName("term_number")] 
    public int? TermNumber { get; set; }

    [JsonPropertyName("school_budget")] 
    public int? RelatedBudgetId { get; set; }

    [JsonPropertyName("budget_details")] 
    public string? RelatedBudgetDetails { get; set; }

    [JsonPropertyName("position")] 
    public int? EmployeePostId { get; set; }

    [JsonPropertyName("position_details")] 
    public string? EmployeePostDetails { get; set; }

    [JsonPropertyName("position_id")] 
    public int? EmployeePostPositionId { get; set; }

    [JsonPropertyName("department_id")] 
    public int? EmployeePostDepartmentId { get; set; }

    /// <summary>
    /// Salary, amount paid and balance are held as text, so any arithmetic on them needs a numeric
    /// parse first, such as checking that paid plus balance equals salary. Nothing here keeps the
    /// three values consistent.
    /// </summary>
    [JsonPropertyName("salary")] 
    public string? EmployeePositionSalary { get; set; }

    [JsonPropertyName("amount_paid")] 
    public string? AmountPaid { get; set; }

    [JsonPropertyName("balance")] 
    public string? AmountBalance { get; set; }

    [JsonPropertyName("month")] 
    public string? Month { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
