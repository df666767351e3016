/*
 * Wraps a Department entity for binding, exposing its Id read-only and a Name that writes through
 * to the entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public class DepartmentModel : ObservableObject
    {
        public Department Entity { get; }

        public DepartmentModel(Department entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;

        public string Name
        {
            get => Entity.Name;
            // The setter raises PropertyChanged on every set, even when the name is unchanged.
            set 
            { 
                Entity.Name = value;
                OnPropertyChanged(); 
            }
        }
    }
}
