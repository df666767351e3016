/*
 * Wraps a Scholarship entity as an observable view model, so that bound UI sees edits while the
 * entity remains the only store of record data. Each public data property reads from and writes to
 * the entity directly, and raises change notification under its own name. Separate observable
 * fields hold UI-only state that is never written to the entity: the details, edit-form, busy and
 * visibility flags, plus two visibility strings. Two computed strings turn the archived text into
 * visibility values for the row box and the recover control.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System.Text.Json.Serialization;

namespace SchoolUI.Models;

public partial class StudentScholarshipModel : ObservableObject
{
    /// <summary>
    /// Set once in the constructor and never replaced. Every property setter below changes this
    /// same instance in place, so any other holder of the entity sees those changes too.
    /// </summary>
    public Scholarship Entity { get; }

    [ObservableProperty]
    private bool showDetails;

    [ObservableProperty]
    private bool showEditForm;

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private bool isVisible = true;

    /// <summary>
    /// These hold the visibility strings "Visible" or "Collapsed" rather than bools. The model
    /// starts with the editing view shown and the form collapsed.
    /// </summary>
    [ObservableProperty]
    private string isEditing = "Visible";

    [ObservableProperty]
    private string isFormOn = "Collapsed";

    public StudentScholarshipModel(Scholarship entity)
    {
        Entity = entity;
    }

    /// <summary>
    /// Read-only pass-through with no setter, so the model cannot change the record's key.
    /// </summary>
    public int Id => Entity.Id;

    public int? YearId
    {
        get => Entity.AcademicYearId;
        set { Entity.AcademicYearId = value; OnPropertyChanged(nameof(YearId)); }
    }

    public string? Year
    {
        get => Entity.YearName;
        set { Entity.YearName = value; OnPropertyChanged(nameof(Year)); }
    }

    public int? TermId
    {
        get => Entity.AcademicTermId;
        set { Entity.AcademicTermId = value; OnPropertyChanged(nameof(TermId)); }
    }

    public int? TermNumber
    {
        get => Entity.TermNumber;
        set { Entity.TermNumber = value; OnPropertyChanged(nameof(TermNumber)); }
    }

    public int? StudentId
    {
        get => Entity.StudentId;
        set { Entity.StudentId = value; OnPropertyChanged(nameof(StudentId)); }
    }

    public string? StudentNames
    {
        get => Entity.StudentNames;
        set { Entity.StudentNames = value; OnPropertyChanged(nameof(StudentNames)); }
    }

    public int? ScholarshipId
    {
        get => Entity.ScholarshipId;
        set { Entity.ScholarshipId = value; OnPropertyChanged(nameof(ScholarshipId)); }
    }

    public string? ScholarshipName
    {
        get => Entity.ScholarshipName;
        set { Entity.ScholarshipName = value; OnPropertyChanged(nameof(ScholarshipName)); }
    }

    public decimal? ScholarshipAmount
    {
        get => Entity.ScholarshipAmount;
        set { Entity.ScholarshipAmount = value; OnPropertyChanged(nameof(ScholarshipAmount)); }
    }

    public DateTime? StartDate
    {
        get => Entity.StartDate;
        set { Entity.StartDate = value; OnPropertyChanged(nameof(StartDate)); }
    }

    public DateTime? EndDate
    {
        get => Entity.EndDate;
        set { Entity.EndDate = value; OnPropertyChanged(nameof(EndDate)); }
    }

    public string? Active
    {
        get => Entity.Active;
        set { Entity.Active = value; OnPropertyChanged(nameof(Active)); }
    }

    public string? Notes
    {
        get => Entity.Notes;
        set { Entity.Notes = value; OnPropertyChanged(nameof(Notes)); }
    }
    public string? IsArchived
    {
        get => Entity.IsArchived;
        set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); }
    }

    public DateTime? CreatedAt
    {
        get => Entity.CreatedAt;
        set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); }
    }

    public DateTime? UpdatedAt
    {
        get => Entity.UpdatedAt;
        set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); }
    }
    // Properties for UI re-rendering
    [JsonIgnore]
    public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
    /// <summary>
    /// Both values compare the lowercased IsArchived text against a fixed word. "No" shows the box
    /// and "Yes" shows recover; null or any other text collapses both. JsonIgnore keeps these UI
    /// values out of serialized output.
    /// </summary>
    [JsonIgnore]
    public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
}
