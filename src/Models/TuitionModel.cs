/*
 * Wraps a Tuition entity for binding. Its fee, year and term columns are exposed as properties
 * that write into the held entity and raise change notification. Toolkit-generated flags and edit
 * fields hold UI state and form input apart from the entity. Archive-dependent strings choose
 * "Visible" or "Collapsed".
 */
using System;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;

public partial class TuitionModel : ObservableObject
{
    /// <summary>
    /// Each field yields a generated notifying property, e.g. showEditForm becomes ShowEditForm.
    /// </summary>
    [ObservableProperty] private bool isVisible = true;
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private bool showDetails;
    [ObservableProperty] private bool showEditForm;

    /// <summary>
    /// Year and term are picked as models, while fee name, amount and details are plain strings.
    /// None of these touch Entity until copied elsewhere.
    /// </summary>
    [ObservableProperty] private SchoolYearModel? editYear;
    [ObservableProperty] private SchoolTermModel? editTerm;
    [ObservableProperty] private string? editFeeName;
    [ObservableProperty] private string? editFeeAmount;
    [ObservableProperty] private string? editDetails;

    /// <summary>
    /// These start as the strings "Visible" and "Collapsed" rather than booleans.
    /// </summary>
    [ObservableProperty] private string isEditing = "Visible";
    [ObservableProperty] private string isFormOn = "Collapsed";

    public Tuition Entity { get; }

    /// <summary>
    /// Keeps the given entity by reference, so changes through this model land on that same object.
    /// </summary>
    public TuitionModel(Tuition entity)
    {
        Entity = entity;
    }

    // -----------------
    // Tuition Table
    // -----------------

    public int Id => Entity.Id;
    /// <summary>
    /// Several wrappers rename their columns: YearId maps AcademicYearId, Year maps YearName,
    /// Description maps TuitionDescription, yet each notifies under the wrapper's own name.
    /// </summary>
    public int? YearId { get => Entity.AcademicYearId; set { Entity.AcademicYearId = value; OnPropertyChanged(nameof(YearId)); } }
    public string? Year { get => Entity.YearName; set { Entity.YearName = value; OnPropertyChanged(nameof(Year)); } }
    public int? TermId { get => Entity.AcademicTermId; set { Entity.AcademicTermId = value; OnPropertyChanged(nameof(TermId)); } }
    public int? TermNumber { get => Entity.TermNumber; set { Entity.TermNumber = value; OnPropertyChanged(nameof(TermNumber)); } }
    public string Name { get => Entity.Name; set { Entity.Name = value; OnPropertyChanged(nameof(Name)); } }
    /// <summary>
    /// The amount is kept as text, matching the string edit field.
    /// </summary>
    public string TotalAmount { get => Entity.TotalAmount; set { Entity.TotalAmount = value; OnPropertyChanged(nameof(TotalAmount)); } }
    public string? RelatedGrades { get => Entity.RelatedGrades; set { Entity.RelatedGrades = value; OnPropertyChanged(nameof(RelatedGrades)); } }
    public string? Description { get => Entity.TuitionDescription; set { Entity.TuitionDescription = value; OnPropertyChanged(nameof(Description)); } }
    public DateTime? CreatedAt { get => Entity.CreatedAt; set { Entity.CreatedAt = value; OnPropertyChanged(nameof(CreatedAt)); } }
    public DateTime? UpdatedAt { get => Entity.UpdatedAt; set { Entity.UpdatedAt = value; OnPropertyChanged(nameof(UpdatedAt)); } }
    public string? IsArchived { get => Entity.IsArchived; set { Entity.IsArchived = value; OnPropertyChanged(nameof(IsArchived)); } }

    // Properties not in entity
    [JsonIgnore]
    public string? ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
    /// <summary>
    /// "YES" or "yes" gives "Visible"; null gives "Collapsed", because null?.ToLower() never equals
    /// "yes".
    /// </summary>
    [JsonIgnore]
    public string? ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";

}
