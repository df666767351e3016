/*
 * Wraps an EmployeePassword entity for data binding, exposing its fields as properties that write
 * through to the entity and raise change notifications. Toolkit-generated fields hold UI-only
 * state, namely a height string, a busy flag, the employee being edited and a collection of
 * permits, none of which reaches the entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualBasic;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Ink;

namespace SchoolUI.Models;

public partial class EpdModel : ObservableObject
{
    /// <summary>
    /// Set once in the constructor. The model edits this instance in place.
    /// </summary>
    public EmployeePassword Entity { get; }

    /// <summary>
    /// Starts as the string "46" and is kept as a string, not a number.
    /// </summary>
    [ObservableProperty]
    private string height = "46";

    [ObservableProperty]
    private bool isBusy;

    [ObservableProperty]
    private EmployeeModel editEmployee;

    [ObservableProperty]
    private ObservableCollection<PermitModel> permits;

    public EpdModel(EmployeePassword entity)
    {
        Entity = entity;
    }

    // Convenience wrappers
    public int Id => Entity.Id;
    public string Names
    {
        get => Entity.Names;
        set { Entity.Names = value; OnPropertyChanged(nameof(Names)); }
    }
    public string UserName
    {
        // UserName maps to the entity's Username. The notification uses the model's name, so
        // bindings must target UserName.
        get => Entity.Username;
        set { Entity.Username = value; OnPropertyChanged(nameof(UserName)); }
    }
    public int? UserId
    {
        get => Entity.UserId;
        set { Entity.UserId = value; OnPropertyChanged(nameof(UserId)); }
    }
    public string IsAssigned
    {
        get => Entity.IsAssigned;
        set { Entity.IsAssigned = value; OnPropertyChanged(nameof(IsAssigned)); }
    }
    public string IsArchived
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

}
