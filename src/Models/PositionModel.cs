/*
 * Wraps an employee position entity, exposing its Id read-only and a Name that writes straight to
 * the entity and raises a change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public class PositionModel(EmployeePosition entity) : ObservableObject
    {
        public EmployeePosition Entity { get; } = entity;
      
        public int Id => Entity.Id;

        public string? Name
        {
            get => Entity.Name;
            set
            {
                Entity.Name = value;
                OnPropertyChanged();
            }
        }
    }
}
