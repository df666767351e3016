/*
 * Holds one guardian-to-student link as exchanged in JSON. Each linked record comes as a nullable
 * id next to a ready-to-show name string, so a view can display the row without further lookups.
 * System.Text.Json fills each property from the key in its attribute, and every field except Id is
 * nullable, so an absent or null key leaves null.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class Guardian 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("student")] 
    public int? StudentId { get; set; }

    [JsonPropertyName("student_names")] 
    public string? StudentNames { get; set; }

    /// <summary>
    /// The JSON key guardian lands in ParentId, so the wire name and the property name differ;
    /// renaming the property is harmless as long as the attribute stays.
    /// </summary>
    [JsonPropertyName("guardian")] 
    public int? ParentId { get; set; }

    [JsonPropertyName("guardian_photo")] 
    public string? Photo { get; set; }

    [JsonPropertyName("guardian_names")] 
    public string? Names { get; set; }

    [JsonPropertyName("status")] 
    public string? GStatus { get; set; }

    [JsonPropertyName("guardian_type")] 
    public int? RelationShipTypeId { get; set; }

    [JsonPropertyName("relation_type_name")] 
    public string? Relation { get; set; }

    [JsonPropertyName("guardian_phones")] 
    public string? Phones { get; set; }

    [JsonPropertyName("guardian_email")] 
    public string? Email { get; set; }

    [JsonPropertyName("guardian_address")] 
    public string? Address { get; set; }

    [JsonPropertyName("is_deleted")] 
    public string? IsArchived { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
