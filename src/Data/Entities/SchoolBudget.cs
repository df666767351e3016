/*
 * Carries one term budget and its spending figures between JSON and the UI through
 * System.Text.Json. Alongside the inputs (year, term, amount and lock state) it holds totals,
 * percentages, flags and a health score that arrive in the payload. Nothing here derives those
 * values or keeps them consistent with each other. Every member except Id is nullable, so missing
 * keys leave nulls.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class SchoolBudget
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        /// <summary>
        /// The year and term are carried both as ids and as display values (year name, term
        /// number), and the class does not check that each pair agrees.
        /// </summary>
        [JsonPropertyName("school_year")]
        public int? AcademicYearId { get; set; }

        [JsonPropertyName("year_name")]
        public string? YearName { get; set; }

        [JsonPropertyName("school_term")]
        public int? AcademicTermId { get; set; }

        [JsonPropertyName("term_number")]
        public int? TermNumber { get; set; }

        /// <summary>
        /// Amounts are decimal?, so they keep exact decimal digits when read. Under default
        /// options, a JSON string such as "1500.00" in place of a number fails to bind.
        /// </summary>
        [JsonPropertyName("budget_amount")]
        public decimal? BudgetTotal { get; set; }

        [JsonPropertyName("description")]
        public string? BudgetDetails { get; set; }

        /// <summary>
        /// The lock state is a nullable bool, unlike the string-typed archive flag below, so JSON
        /// true or false binds directly and null stays null.
        /// </summary>
        [JsonPropertyName("is_locked")]
        public bool? BudgetLocked { get; set; }

        [JsonPropertyName("locked_at")]
        public DateTime? LockedAt { get; set; }

        [JsonPropertyName("lock_reason")]
        public string? LockReason { get; set; }

        [JsonPropertyName("budget_description")]
        public string? BudgetDescription { get; set; }

        [JsonPropertyName("total_expense_paid")]
        public decimal? TotalExpensesDisbursed { get; set; }

        [JsonPropertyName("total_expense_balance")]
        public decimal? TotalExpensesOutstanding { get; set; }

        [JsonPropertyName("total_payroll_paid")]
        public decimal? TotalPayrollDisbursed { get; set; }

        [JsonPropertyName("total_payroll_balance")]
        public decimal? TotalPayrollOutstanding { get; set; }

        [JsonPropertyName("total_spent")]
        public decimal? TotalExpenditure { get; set; }

        [JsonPropertyName("total_outstanding")]
        public decimal? TotalOutstandingLiabilities { get; set; }

        [JsonPropertyName("remaining_budget")]
        public decimal? RemainingBudgetBalance { get; set; }

        [JsonPropertyName("spent_percentage")]
        public decimal? BudgetUtilizationPercentage { get; set; }

        [JsonPropertyName("is_overspent")]
        public bool? IsOverspent { get; set; }

        [JsonPropertyName("overspend_amount")]
        public decimal? OverspendAmount { get; set; }

        [JsonPropertyName("is_near_limit")]
        public bool? IsNearLimit { get; set; }

        [JsonPropertyName("utilization_level")]
        public string? UtilizationLevel { get; set; }

        [JsonPropertyName("financial_health_score")]
        public int? FinancialHealthScore { get; set; }

        [JsonPropertyName("current_month_spent")]
        public decimal? CurrentMonthSpent { get; set; }

        [JsonPropertyName("forecast_depletion_date")]
        public DateTime? ForecastDepletionDate { get; set; }

        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }

        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
