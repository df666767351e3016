/*
 * Wraps a school-year entity for UI binding. Its properties write straight through to the entity
 * and raise change notifications. The archived and current text flags drive computed visibility
 * strings and a boolean, and the flag setters re-announce those computed values. Generated
 * observable fields hold visibility, busy and edit-form state separately from the entity.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;
using System.Text.Json.Serialization;

namespace SchoolUI.Models;

public partial class SchoolYearModel : ObservableObject
{
 public SchoolYearModel(SchoolYear entity)
 {
  Entity = entity;
 }

 /// <summary>
 /// The setters below mutate this same object in place, so any other holder of the reference sees
 /// the changes.
 /// </summary>
 public SchoolYear Entity { get; }

 public int Id => Entity.Id;

 public int? TermCount
 {
  get => Entity.YearTermsCount;
  set
  {
   Entity.YearTermsCount = value;
   OnPropertyChanged();
  }
 }

 public int? CountDown
 {
  get => Entity.YearCountDown;
  set
  {
   Entity.YearCountDown = value;
   OnPropertyChanged();
  }
 }

 public string? Name
 {
  get => Entity.YearName;
  set
  {
   Entity.YearName = value;
   OnPropertyChanged();
  }
 }

 public string? StartDate
 {
  get => Entity.YearStartDate;
  set
  {
   Entity.YearStartDate = value;
   OnPropertyChanged();
  }
 }

 public string? EndDate
 {
  get => Entity.YearEndDate;
  set
  {
   Entity.YearEndDate = value;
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
   // Indicate has no backing field, so it is notified explicitly when IsCurrent changes.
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

 public string? IsArchived
 {
  get => Entity.IsArchived;
  set
  {
   Entity.IsArchived = value;
   OnPropertyChanged();
   // Both visibility helpers read IsArchived, so each needs its own notification.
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
 /// The match ignores case: "YES" gives "Visible" here, while null or unexpected text gives
 /// "Collapsed" for both helpers.
 /// </summary>
 [JsonIgnore]
 public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
 [JsonIgnore]
 public bool Indicate => IsCurrent?.ToLower() == "yes";

 [ObservableProperty]
 private bool isVisible = true;
 [ObservableProperty]
 private bool isBusy;

 [ObservableProperty]
 private bool showEditForm;

 /// <summary>
 /// Edit values are kept apart from Entity, so form input does not change the wrapped year.
 /// </summary>
 [ObservableProperty]
 private string editYearName;

 [ObservableProperty]
 private DateTime? editStart;

 [ObservableProperty]
 private DateTime? editEnd;

 [ObservableProperty]
 private bool editCurrent;

 [ObservableProperty]
 private string isFormOn = "Collapsed";
}
