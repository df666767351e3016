/*
 * Wraps a Club record so a UI can bind to it. The pass-through properties read and write the
 * wrapped entity directly and raise change notifications under the wrapper's own names. ShowBox
 * and ShowRecover turn the IsArchived text into visibility strings. The Edit fields are separate
 * form copies and never touch the entity here.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;
public partial class ClubModel : ObservableObject
{
    /// <summary>
    /// Every pass-through property goes straight to this instance, so edits land on the object the
    /// caller passed in.
    /// </summary>
    public Club Entity { get; }
    public ClubModel(Club entity)
    {
        Entity = entity;
    }

    public int Id => Entity.Id;
    /// <summary>
    /// ObservableProperty generates a public property with change notification for each marked
    /// field.
    /// </summary>
    [ObservableProperty]
    private bool isVisible = true;
    // Properties with getter + setter
    public string Name { get => Entity.Name; set { Entity.Name = value; OnPropertyChanged(nameof(Name)); } }
    public int? PatronId { get => Entity.PatronId; set { Entity.PatronId = value; OnPropertyChanged(nameof(PatronId)); } }
    public string? PatronNames { get => Entity.PatronNames; set { Entity.PatronNames = value; OnPropertyChanged(nameof(PatronNames)); } }
    public string? Type { get => Entity.Type; set { Entity.Type = value; OnPropertyChanged(nameof(Type)); } }
    public int? StudentsCount { get => Entity.StudentsCount; set { Entity.StudentsCount = value; OnPropertyChanged(nameof(StudentsCount)); } }
    public string? Slogan { get => Entity.Slogan; set { Entity.Slogan = value; OnPropertyChanged(nameof(Slogan)); } }
    /// <summary>
    /// The notification uses the wrapper's name, so setting MDay raises "MDay" even though the
    /// entity field is MeetingDay.
    /// </summary>
    public string? MDay { get => Entity.MeetingDay; set { Entity.MeetingDay = value; OnPropertyChanged(nameof(MDay)); } }
    public string? MTime { get => Entity.MeetingTime; set { Entity.MeetingTime = value; OnPropertyChanged(nameof(MTime)); } }
    public string? MLocation { get => Entity.MeetingLocation; set { Entity.MeetingLocation = value; OnPropertyChanged(nameof(MLocation)); } }
    public int? MaxMembers { get => Entity.MaxMembers; set { Entity.MaxMembers = value; OnPropertyChanged(nameof(MaxMembers)); } }
    public string? Active { get => Entity.Active; set { Entity.Active = value; OnPropertyChanged(nameof(Active)); } }
    public string? IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); } }
    public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); } }
    public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); } }
    /// <summary>
    /// JsonIgnore keeps these computed strings out of serialized output.
    /// </summary>
    [JsonIgnore]
    public string ShowBox
    { get
        {
           // The comparison ignores case, so "No" and "no" both give "Visible", and null gives
           // "Collapsed". ShowRecover mirrors this for "yes", so any other value hides both.
           return this.IsArchived?.ToLower()== "no"? "Visible": "Collapsed";
        }
    }
    [JsonIgnore]
    public string ShowRecover
    { get
        {
           return this.IsArchived?.ToLower()== "yes"? "Visible": "Collapsed";
        }
    }
    
    [ObservableProperty]
    private bool showDetails;
    [ObservableProperty]
    private bool showEditForm;
    [ObservableProperty]
    private bool isBusy;
    // Editable copies for form
    [ObservableProperty]
    private string? editName;
    [ObservableProperty]
    private string? editType;
    /// <summary>
    /// This holds a whole EmployeeModel, while the entity keeps only PatronId and PatronNames.
    /// </summary>
    [ObservableProperty]
    private EmployeeModel? editPatron;
    [ObservableProperty]
    private string? editSlogan;
    [ObservableProperty]
    private string? editMday;
    [ObservableProperty]
    private string? editMtime;
    [ObservableProperty]
    private string? editMlocation;
    [ObservableProperty]
    private int? editMaxMembers;
    [ObservableProperty]
    private bool editActive;
     /// <summary>
     /// At the start the edit trigger is "Visible" and the form is "Collapsed".
     /// </summary>
     [ObservableProperty]
    private string isEditing= "Visible";
     [ObservableProperty]
    private string isFormOn= "Collapsed";

    
   
}
