/*
 * Describes one recurring practice slot for a sport, with its rotation, times and location, read
 * from and written to JSON through the attribute keys.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class PracticeSession 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("sport")] 
    public int? SportId { get; set; }

    /// <summary>
    /// Unlike Performance, which reads sport_names, this class reads the sport label from the key
    /// sport_name.
    /// </summary>
    [JsonPropertyName("sport_name")] 
    public string? SportNames { get; set; }

    /// <summary>
    /// Rotation, times and location are all free text, so no schedule rule is checked here.
    /// </summary>
    [JsonPropertyName("rotation")] 
    public string? Rotation { get; set; }

    [JsonPropertyName("start_time")] 
    public string? StartTime { get; set; }

    [JsonPropertyName("end_time")] 
    public string? EndTime { get; set; }

    [JsonPropertyName("location")] 
    public string? Location { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
