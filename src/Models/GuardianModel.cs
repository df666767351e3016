/*
 * Wraps one Guardian entity for binding in the WPF UI. Each data property passes reads and writes
 * straight through to the entity and raises its own change notification. The Edit-prefixed fields
 * and the view flags are generated observable properties that hold form state apart from the
 * entity. ShowBox and ShowRecover turn the text archive flag into WPF Visibility values.
 */
using System.Text.Json;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;

public partial class GuardianModel : ObservableObject
{
    public Guardian Entity { get; }

    [ObservableProperty] private bool isVisible = true;
    /// <summary>
    /// Unlike the graduate model, the details panel starts out shown.
    /// </summary>
    [ObservableProperty] private bool showDetails = true;
    [ObservableProperty] private bool showEditGuardianForm;
    [ObservableProperty] private bool isBusy;
    /// <summary>
    /// The edit selections are not written to Entity anywhere in this class.
    /// </summary>
    [ObservableProperty] private ParentModel? editParent;
    [ObservableProperty] private GuardianTypeModel? editGtype;
    [ObservableProperty] private bool editStatus;
    
    public GuardianModel(Guardian entity)
    {
        Entity = entity;
    }

    public int Id => Entity.Id;
    public int? StudentId
    {
        get => Entity.StudentId;
        set { Entity.StudentId = value; OnPropertyChanged(nameof(StudentId));}
    }
    public string? StudentNames
    {
        get => Entity.StudentNames;
        set { Entity.StudentNames = value; OnPropertyChanged(nameof(StudentNames));}
    }
    public int? ParentId
    {
        get => Entity.ParentId;
        set { Entity.ParentId = value; OnPropertyChanged(nameof(ParentId));}
    }
    public string? Photo
    {
        get => Entity.Photo;
        set { Entity.Photo = value; OnPropertyChanged(nameof(Photo));}
    }
    public string? Names
    {
        get => Entity.Names;
        set { Entity.Names = value; OnPropertyChanged(nameof(Names));}
    }
    public string? GStatus
    {
        get => Entity.GStatus;
        set { Entity.GStatus = value; OnPropertyChanged(nameof(GStatus));}
    }
    public int? RelationshipId
    {
        // The model name RelationshipId maps to the entity's RelationShipTypeId column, and change
        // notifications are raised under the model name.
        get => Entity.RelationShipTypeId;
        set { Entity.RelationShipTypeId = value; OnPropertyChanged(nameof(RelationshipId));}
    }
    public string? Relation
    {
        get => Entity.Relation;
        set { Entity.Relation = value; OnPropertyChanged(nameof(Relation));}
    }
    
    public string? Phones
    {
        get => Entity.Phones;
        set { Entity.Phones = value; OnPropertyChanged(nameof(Phones));}
    }
    public string? Email
    {
        get => Entity.Email;
        set { Entity.Email = value; OnPropertyChanged(nameof(Email));}
    }
    public string? Address
    {
        get => Entity.Address;
        set { Entity.Address = value; OnPropertyChanged(nameof(Address));}
    }
    public string? IsArchived
    {
        get => Entity.IsArchived;
        set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived));}
    }
    public DateTime? CreatedAt
    {
        get => Entity.CreatedAt;
        set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt));}
    }
    public DateTime? UpdatedAt
    {
        get => Entity.UpdatedAt;
        set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt));}
    }
    [System.Text.Json.Serialization.JsonIgnore]
    public Visibility ShowBox => IsArchived?.ToLower() == "yes"?Visibility.Collapsed:Visibility.Visible;
    [System.Text.Json.Serialization.JsonIgnore]
    public Visibility ShowRecover => IsArchived?.ToLower() == "yes"?Visibility.Visible:Visibility.Collapsed;
}
