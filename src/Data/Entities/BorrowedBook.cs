/*
 * Records one book loan to a student within a school year and term, with the book title and
 * student names carried next to their ids. Properties are bound to JSON keys, and the type is
 * stored in the BorrowedBooks set.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class BorrowedBook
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
        [JsonPropertyName("book")]
        public int? BookId { get; set; }
        [JsonPropertyName("book_title")]
        public string? BookTitle { get; set; }
        [JsonPropertyName("student")]
        public int? StudentId { get; set; }
        [JsonPropertyName("student_names")]
        public string? StudentNames { get; set; }
        /// <summary>
        /// Borrow, due and return dates stay strings, so working out lateness from them means
        /// parsing the text first.
        /// </summary>
        [JsonPropertyName("borrow_date")]
        public string? BorrowedDate { get; set; }
        [JsonPropertyName("due_date")]
        public string? DueDate { get; set; }
        [JsonPropertyName("date_returned")]
        public string? DateReturned { get; set; }
        [JsonPropertyName("is_returned")]
        public string? IsReturned { get; set; }
        /// <summary>
        /// Two separate fee fields come from JSON, late_fee and current_late_fee. This class
        /// neither computes nor reconciles them; both are whole-number ints and may be null.
        /// </summary>
        [JsonPropertyName("late_fee")]
        public int? LateFee { get; set; }
        [JsonPropertyName("current_late_fee")]
        public int? CurrentLateFee { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
    }
}
