/*
 * Records one athlete's result in one game of one sport, with each key mapped by the attributes.
 * Each of the three links keeps a nullable id with a text label beside it, and the score travels
 * as free text rather than a number.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class Performance 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("sport")] 
    public int? SportId { get; set; }

    [JsonPropertyName("sport_names")] 
    public string? SportName { get; set; }

    [JsonPropertyName("athlete")] 
    public int? AthleteId { get; set; }

    [JsonPropertyName("athlete_names")] 
    public string? AthleteNames { get; set; }

    [JsonPropertyName("athlete_position")] 
    public string? AthletePosition { get; set; }

    [JsonPropertyName("game")] 
    public int? GameId { get; set; }

    [JsonPropertyName("game_details")] 
    public string? GameDetails { get; set; }

    /// <summary>
    /// Score is a string, so sorting or comparing scores works on text unless the values are parsed
    /// first.
    /// </summary>
    [JsonPropertyName("score")] 
    public string? Score { get; set; }

    [JsonPropertyName("note")] 
    public string? Note { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
