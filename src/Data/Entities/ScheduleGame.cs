/*
 * Describes one scheduled game as exchanged in JSON. Each property is tied by JsonPropertyName to
 * a snake_case key, so System.Text.Json reads and writes those keys instead of the C# names. The
 * date and times stay raw strings; only the two audit stamps are parsed into DateTime.
 */
using System;
using System.Text.Json.Serialization;

namespace SchoolUI.Data.Entities;

public partial class ScheduleGame
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("sport")]
    public int? SportId { get; set; }

    [JsonPropertyName("sport_name")]
    public string? SportNames { get; set; }

    [JsonPropertyName("date")]
    public string? Date { get; set; }

    [JsonPropertyName("start_time")]
    public string? StartTime { get; set; }

    [JsonPropertyName("end_time")]
    public string? EndTime { get; set; }

    [JsonPropertyName("location")]
    public string? Location { get; set; }

    [JsonPropertyName("opponent")]
    public string? Opponent { get; set; }

    [JsonPropertyName("game_status")]
    public string? GameStatus { get; set; }

    [JsonPropertyName("details")]
    public string? Details { get; set; }

    [JsonPropertyName("created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")]
    public DateTime? UpdatedAt { get; set; }

    /// <summary>
    /// Bound to the "is_deleted" key and held as text, not a bool; the wrapping model compares it,
    /// lowercased, with "yes" and "no".
    /// </summary>
    [JsonPropertyName("is_deleted")]
    public string? IsArchived { get; set; }

    [JsonPropertyName("outcome_notes")]
    public string? OutComeNotes { get; set; }
}
