/*
 * Records one expense against a school budget within a year and term for JSON exchange; the money
 * amounts, the incurred date and the receipt reference are all strings, so this class does no
 * arithmetic or parsing.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Expense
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

        [JsonPropertyName("school_budget")]
        public int? BudgetId { get; set; }

        [JsonPropertyName("budget_description")]
        public string? BudgetDescription { get; set; }

        /// <summary>
        /// ExpenseTotal, ExpensePaid and ExpenseBalance are separate strings; a balance of total
        /// minus paid, such as "100.00" and "40.00" giving "60.00", is not computed here.
        /// </summary>
        [JsonPropertyName("expense_total")]
        public string? ExpenseTotal { get; set; }

        [JsonPropertyName("amount_paid")]
        public string? ExpensePaid { get; set; }

        [JsonPropertyName("balance_amount")]
        public string? ExpenseBalance { get; set; }

        [JsonPropertyName("description")]
        public string? ExpenseDetails { get; set; }

        /// <summary>
        /// RecieptImage binds to the camel-case key "imageURL", unlike the snake-case keys
        /// elsewhere.
        /// </summary>
        [JsonPropertyName("imageURL")]
        public string? RecieptImage { get; set; }

        [JsonPropertyName("date_incurred")]
        public string? DateIncurred { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
