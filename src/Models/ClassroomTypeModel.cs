/*
 * Wraps a ClassroomType entity so its Name can be bound and edited, writing through to Entity and
 * raising PropertyChanged, while Id is read-only.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public class ClassroomTypeModel : ObservableObject
    {
        public ClassroomType Entity { get; }

        public ClassroomTypeModel(ClassroomType entity) => Entity = entity;

        public int? Id => Entity.Id;

        public string Name { get => Entity.Name;
                             set { Entity.Name = value; OnPropertyChanged(nameof(Name)); } }
    }
}
