/*
 * States which actions one profile may take on one module, with each action a separate flag read
 * from its own JSON key.
 */
using System;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SchoolUI.Data.Entities;

public class Permit 
{
    [JsonPropertyName("id")] 
    public int Id { get; set; }

    [JsonPropertyName("profile")] 
    public int? ProfileId { get; set; }

    [JsonPropertyName("module")] 
    public int? ModuleId { get; set; }

    [JsonPropertyName("module_name")] 
    public string? ModuleName { get; set; }

    /// <summary>
    /// The flags are non-nullable bools, so a key missing from the JSON deserializes to false and
    /// denies that action. A JSON null for any of them makes System.Text.Json throw.
    /// </summary>
    [JsonPropertyName("can_view")] 
    public bool CanView { get; set; }

    [JsonPropertyName("can_add")] 
    public bool CanAdd { get; set; }

    [JsonPropertyName("can_edit")] 
    public bool CanEdit { get; set; }

    [JsonPropertyName("can_delete")] 
    public bool CanDelete { get; set; }

    [JsonPropertyName("can_archive")] 
    public bool CanArchive { get; set; }

    [JsonPropertyName("can_unarchive")] 
    public bool CanUnarchive { get; set; }

    [JsonPropertyName("created_at")] 
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("updated_at")] 
    public DateTime? UpdatedAt { get; set; }
}
