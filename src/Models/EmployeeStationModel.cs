/*
 * Wraps an EmployeeStation entity as an observable model for data binding. Entity-backed
 * properties read and write straight through to the wrapped entity and then raise a change
 * notification, so the entity is edited in place and always holds the current values.
 * Toolkit-generated fields hold UI-only state, such as visibility, the edit form, a busy flag and
 * edit selections, which nothing shown writes to the entity. Two derived properties turn the
 * archive flag into visibility strings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualBasic;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using SchoolUI.Utilities;
using System;
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Ink;

namespace SchoolUI.Models;

public partial class EmployeeStationModel : ObservableObject
{
    /// <summary>
    /// Set once in the constructor. Every pass-through property reads and writes this instance, so
    /// anything else holding it sees edits made here.
    /// </summary>
    public EmployeeStation Entity { get; }

    /// <summary>
    /// Starts true. The toolkit turns each such field into a public notifying property whose value
    /// lives only in this model.
    /// </summary>
    [ObservableProperty]
    private bool isVisible = true;

    [ObservableProperty]
    private bool showEditForm;

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private DepartmentModel editDepartment;
     
    [ObservableProperty]
    private PositionModel editPosition;

    [ObservableProperty]
    private int editSalary;

  

    public EmployeeStationModel(EmployeeStation entity)
    {
        Entity = entity;
    }

   

    public int Id => Entity.Id;

    public int? EmployeeId
    {
        get => Entity.EmployeeId;
        set
        {
            Entity.EmployeeId = value;
            OnPropertyChanged(nameof(EmployeeId));
        }
    }

    public int? DepartmentId
    {
        get => Entity.DepartmentId;
        set
        {
            Entity.DepartmentId = value;
            OnPropertyChanged(nameof(DepartmentId));
        }
    }

    public string DepartmentName
    {
        get => Entity.DepartmentName;
        set
        {
            Entity.DepartmentName = value;
            OnPropertyChanged(nameof(DepartmentName));
        }
    }

    public int? PositionId
    {
        get => Entity.PositionId;
        set
        {
            Entity.PositionId = value;
            OnPropertyChanged(nameof(PositionId));
        }
    }

    public string PositionName
    {
        get => Entity.PositionName;
        set
        {
            Entity.PositionName = value;
            OnPropertyChanged(nameof(PositionName));
        }
    }

    public string Salary
    {
        get => Entity.Salary;
        set
        {
            Entity.Salary = value;
            OnPropertyChanged(nameof(Salary));
        }
    }

    public string SummaryDetails
    {
        get => Entity.SummaryDetails;
        set
        {
            Entity.SummaryDetails = value;
            OnPropertyChanged(nameof(SummaryDetails));
        }
    }

    /// <summary>
    /// This is a plain auto-property with no change notification and no backing field on the
    /// entity.
    /// </summary>
    public bool IsPlaceholder { get; set; }

    public string IsArchived
    {
        get => Entity.IsArchived;
        set
        {
            Entity.IsArchived = value;
            OnPropertyChanged(nameof(IsArchived));
        }
    }

    public DateTime? CreatedAt
    {
        get => Entity.CreatedAt;
        set
        {
            Entity.CreatedAt = value;
            OnPropertyChanged(nameof(CreatedAt));
        }
    }

    public DateTime? UpdatedAt
    {
        get => Entity.UpdatedAt;
        set
        {
            Entity.UpdatedAt = value;
            OnPropertyChanged(nameof(UpdatedAt));
        }
    }

    /// <summary>
    /// The comparison ignores case, so "No" or "NO" gives "Visible", while null, "yes" or any other
    /// value gives "Collapsed". It is left out of JSON because it is derived.
    /// </summary>
    [JsonIgnore]
    public string ShowBox => IsArchived?.ToLower() == "no" ? "Visible" : "Collapsed";

    /// <summary>
    /// This mirrors ShowBox for "yes". When IsArchived is null or neither word, both return
    /// "Collapsed".
    /// </summary>
    [JsonIgnore]
    public string ShowRecover => IsArchived?.ToLower() == "yes" ? "Visible" : "Collapsed";
}
