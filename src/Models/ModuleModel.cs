/*
 * Wraps a Module entity, exposing its Id read-only and its Name as a property that writes straight
 * to the entity and raises a change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    // Model for handling application logic in School
    public partial class ModuleModel : ObservableObject
    {
        public Module Entity { get; }

        // Constructors
        public ModuleModel(Module entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;

        public string Name
        {
            get => Entity.Name;
            set { Entity.Name = value; OnPropertyChanged(nameof(Name)); }
        }
    }
}
