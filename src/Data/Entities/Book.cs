/*
 * Carries one library book between the service's JSON and the local Books table; the copy counts
 * are nullable, so a missing key leaves them null rather than zero.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities
{
    public class Book
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }
        [JsonPropertyName("author")]
        public string? Author { get; set; }
        /// <summary>
        /// AvailableCopies, BorrowedCopies and TotalCopies are taken as sent; nothing here keeps
        /// the three consistent with each other.
        /// </summary>
        [JsonPropertyName("available_copies")]
        public int? AvailableCopies { get; set; }
        [JsonPropertyName("borrowed_copies")]
        public int? BorrowedCopies { get; set; }
        [JsonPropertyName("created_at")]
        public DateTime? CreatedAt { get; set; }
        [JsonPropertyName("isbn")]
        public string? ISBN { get; set; }
        /// <summary>
        /// Filled from cover_image.
        /// </summary>
        [JsonPropertyName("cover_image")]
        public string? Image { get; set; }
        [JsonPropertyName("is_deleted")]
        public string? IsArchived { get; set; }
        [JsonPropertyName("title")]
        public string? Title { get; set; }
        [JsonPropertyName("total_copies")]
        public int? TotalCopies { get; set; }
        [JsonPropertyName("updated_at")]
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// Filled from publication_year.
        /// </summary>
        [JsonPropertyName("publication_year")]
        public int? Year { get; set; }
    }
}
