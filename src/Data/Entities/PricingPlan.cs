/*
 * Holds one pricing plan with its name, price and billing cycle, mapped to JSON keys by the
 * attributes.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class PricingPlan 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("name")] 
    public string? Name { get; set; }

    /// <summary>
    /// The key price maps to Amount and is kept as a string, so it must be parsed before any
    /// arithmetic.
    /// </summary>
    [JsonPropertyName("price")] 
    public string? Amount { get; set; }

    [JsonPropertyName("billing_cycle")] 
    public string? BCycle { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
