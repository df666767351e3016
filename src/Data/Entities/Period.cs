/*
 * Names one timetable period with its start and end times, mapped to JSON keys by the attributes.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class Period 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("period_name")] 
    public string? Name { get; set; }

    /// <summary>
    /// Times stay as plain strings, so nothing here checks their format or that the start comes
    /// before the end.
    /// </summary>
    [JsonPropertyName("start_time")] 
    public string? StartTime { get; set; }

    [JsonPropertyName("end_time")] 
    public string? EndTime { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
