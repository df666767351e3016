/*
 * Exposes one GuardianType entity for binding, passing its name through and notifying on change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models;

public partial class GuardianTypeModel:ObservableObject
{
    public GuardianType Entity { get; }

    public GuardianTypeModel(GuardianType entity)
    {
        Entity = entity;
    }
    public int Id => Entity.Id;
    /// <summary>
    /// Only Name can be changed, and the new value is written straight to the entity.
    /// </summary>
    public string? Name
    {
        get => Entity.Name;
        set
        {
            Entity.Name = value; OnPropertyChanged(nameof(Name));
        }
    }
}
