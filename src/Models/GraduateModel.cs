/*
 * Presents one Graduate record to the WPF UI as an observable object. Each data property reads and
 * writes the wrapped entity and then raises a change notification. The colour properties and the
 * box or recover flags are worked out from the stored text each time they are read. The
 * Edit-prefixed fields and the view flags are generated observable properties kept apart from the
 * entity, so form input does not reach the record until other code copies it across.
 */
using System.Data.SqlTypes;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;

public partial class GraduateModel : ObservableObject
{
    /// <summary>
    /// Holds the Graduate instance passed to the constructor; every pass-through setter below
    /// writes to this same object rather than to a copy held by the model.
    /// </summary>
    public Graduate Entity { get; }
    /// <summary>
    /// Kept as a string, not a number, and starts at "46".
    /// </summary>
    [ObservableProperty] private string height = "46";
    [ObservableProperty] private bool isVisible = true;
    [ObservableProperty] private bool showDetails;
    [ObservableProperty] private bool showEditForm;

    /// <summary>
    /// These edit fields never touch Entity inside this class, so they can be changed freely and
    /// thrown away if the form is cancelled.
    /// </summary>
    [ObservableProperty] private decimal? editAmount;
    [ObservableProperty] private string? editDetails;
    
    [ObservableProperty] private bool isBusy;
    [ObservableProperty] private DateTime? editDate;
    [ObservableProperty] private string? editProgram;
    [ObservableProperty] private string? editHonors;
    [ObservableProperty] private string? editStatus;

    [ObservableProperty] private string? editRemarks;
    [ObservableProperty] private SchoolYearModel? editYear;
    [ObservableProperty] private StudentModel? editStudent;
    [ObservableProperty] private YearLevelModel? editLevel;
    public GraduateModel(Graduate entity)
    {
        Entity = entity;
    }
    /// <summary>
    /// Id has no setter, so the key can only come from the entity passed in.
    /// </summary>
    public int Id => Entity.Id;
    public int? YearId
    {
        get => Entity.AcademicYearId;
        set { Entity.AcademicYearId = value; OnPropertyChanged(nameof(YearId));}
    }
    public string? YearName
    {
        get => Entity.YearName;
        set { Entity.YearName = value; OnPropertyChanged(nameof(YearName));}
    }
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
    public int? YearLevelId
    {
        get => Entity.YearLevelId;
        set { Entity.YearLevelId = value; OnPropertyChanged(nameof(YearLevelId));}
    }
    public string? YearLevelName
    {
        get => Entity.LevelName;
        set { Entity.LevelName = value; OnPropertyChanged(nameof(YearLevelName));}
    }
    public DateTime? GraduationDate
    {
        get => Entity.GraduationDate;
        set { Entity.GraduationDate = value; OnPropertyChanged(nameof(GraduationDate));}
    }
    public string? ProgramCompleted
    {
        get => Entity.ProgramCompleted;
        set { Entity.ProgramCompleted = value; OnPropertyChanged(nameof(ProgramCompleted));}
    }
    public string? Honors
    {
        get => Entity.Honors;
        // HonorsColor is computed and has no storage of its own, so the Honors setter must also
        // raise its name; without that, bound brushes keep showing the colour for the old value.
        set { Entity.Honors = value; OnPropertyChanged(nameof(Honors)); OnPropertyChanged(nameof(HonorsColor));}
    }
    /// <summary>
    /// The ToUpper call makes the match ignore case, so "merit" or "Merit" both give DarkViolet;
    /// null gives null after the ?. call and falls to Gray, as does any other text.
    /// </summary>
    public Brush HonorsColor =>
        Honors?.ToUpper() switch
        {
            "PASS" => Brushes.SlateGray,
            "MERIT" => Brushes.DarkViolet,
            "DISTINCTION" => Brushes.DarkGreen,
            _ => Brushes.Gray
        };
    public string? GraduationStatus
    {
        get => Entity.GraduationStatus;
        set
        {
            // Raises GraduationStatus first and then GraduationStatusColor, because the brush
            // depends on the new status text.
            Entity.GraduationStatus = value; OnPropertyChanged(nameof(GraduationStatus));
            OnPropertyChanged(nameof(GraduationStatusColor));
        }
    }
    /// <summary>
    /// Works the same way as HonorsColor: "confirmed" in any case gives ForestGreen, "Revoked"
    /// gives Crimson, and null or unknown text gives Gray.
    /// </summary>
    public Brush GraduationStatusColor =>
        GraduationStatus?.ToUpper() switch
        {
            "PENDING" => Brushes.MediumPurple,
            "CONFIRMED" => Brushes.ForestGreen,
            "REVOKED" => Brushes.Crimson,
            _ => Brushes.Gray
        };
    public string? CertificateNumber
    {
        get => Entity.CertificateNumber;
        set { Entity.CertificateNumber = value; OnPropertyChanged(nameof(CertificateNumber));}
    }
    public string? Remarks
    {
        get => Entity.Remarks;
        set { Entity.Remarks = value; OnPropertyChanged(nameof(Remarks));}
    }
    /// <summary>
    /// The archive flag is stored as text, not as a bool, and ShowBox and ShowRecover compare it in
    /// lower case with "no" and "yes".
    /// </summary>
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
    /// <summary>
    /// Returns "Visible" only when IsArchived is "no" in any letter case. Null or other text makes
    /// both this and ShowRecover "Collapsed". JsonIgnore keeps both flags out of System.Text.Json
    /// output.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public System.String ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

    [System.Text.Json.Serialization.JsonIgnore]
    public System.String ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
}
