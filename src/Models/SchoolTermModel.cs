/*
 * Wraps a school-term entity so a UI can bind to it. Each property reads from the entity and
 * writes back to it, then raises change notifications. Derived helpers turn the text flags
 * IsArchived and IsCurrent ("yes"/"no") into visibility strings and a boolean, and the setters of
 * those flags also notify the helpers so bindings stay current. A separate set of generated
 * observable fields holds edit-form and display state; the entity never sees these fields.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;

public partial class SchoolTermModel : ObservableObject
{
 public SchoolTermModel(SchoolTerm entity)
 {
  Entity = entity;
 }

 /// <summary>
 /// The wrapped entity object is edited in place, so anything else holding the same reference sees
 /// every change made through this model.
 /// </summary>
 public SchoolTerm Entity { get; }

 public int Id => Entity.Id;
 [ObservableProperty]
 private bool isVisible = true;
 public bool IsPlaceholder { get; set; }

 public int TermNumber
 {
  get => Entity.TermNumber;
  set
  {
   Entity.TermNumber = value;
   OnPropertyChanged();
  }
 }

 public int? CountDown
 {
  get => Entity.DaysRemaining;
  set
  {
   Entity.DaysRemaining = value;
   OnPropertyChanged();
  }
 }

 public int? YearId
 {
  get => Entity.AcademicYearId;
  set
  {
   Entity.AcademicYearId = value;
   OnPropertyChanged();
  }
 }

 public string? StartDate
 {
  get => Entity.TermStartDate;
  set
  {
   Entity.TermStartDate = value;
   OnPropertyChanged();
  }
 }

 public string? EndDate
 {
  get => Entity.TermEndDate;
  set
  {
   Entity.TermEndDate = value;
   OnPropertyChanged();
  }
 }

 public string? IsCurrent
 {
  get => Entity.IsCurrent;
  set
  {
   Entity.IsCurrent = value;
   OnPropertyChanged();
   // Indicate is computed from IsCurrent rather than stored, so it has to be announced here or
   // bound views would keep the old value.
   OnPropertyChanged(nameof(Indicate));
  }
 }

 public DateTime? CreatedAt
 {
  get => Entity.CreatedAt;
  set
  {
   Entity.CreatedAt = value;
   OnPropertyChanged();
  }
 }

 public DateTime? UpdatedAt
 {
  get => Entity.UpdatedAt;
  set
  {
   Entity.UpdatedAt = value;
   OnPropertyChanged();
  }
 }

 public string? TYear
 {
  get => Entity.YearName;
  set
  {
   Entity.YearName = value;
   OnPropertyChanged();
  }
 }

 public string? DisplayTerm
 {
  get => Entity.Summary;
  set
  {
   Entity.Summary = value;
   OnPropertyChanged();
  }
 }

 public string? IsArchived
 {
  get => Entity.IsArchived;
  set
  {
   Entity.IsArchived = value;
   OnPropertyChanged();
   // ShowBox and ShowRecover are both derived from IsArchived, so both must be re-announced
   // whenever it changes.
   OnPropertyChanged(nameof(ShowBox));
   OnPropertyChanged(nameof(ShowRecover));
  }
 }
 //---------------------------
 // Helpers
 //---------------------------
 [JsonIgnore]
 public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";
 /// <summary>
 /// The comparison ignores case. For example, "Yes" makes ShowRecover "Visible" and ShowBox
 /// "Collapsed". Null or any text other than yes/no leaves both "Collapsed".
 /// </summary>
 [JsonIgnore]
 public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
 [JsonIgnore]
 public bool Indicate => IsCurrent?.ToLower() == "yes";

 /// <summary>
 /// The generated observable properties below hold busy and edit-form state. Nothing in this class
 /// copies them into Entity.
 /// </summary>
 [ObservableProperty]
 private bool isBusy;

 [ObservableProperty]
 private bool showEditForm;

 [ObservableProperty]
 private SchoolYearModel? editYear;

 [ObservableProperty]
 private int? editNum;

 [ObservableProperty]
 private DateTime? editStart;

 [ObservableProperty]
 private DateTime? editEnd;

 [ObservableProperty]
 private bool editCurrent;

 /// <summary>
 /// Starts as "Collapsed", the same visibility string convention the helpers use.
 /// </summary>
 [ObservableProperty]
 private string isFormOn = "Collapsed";
}
