/*
 * Wraps a Curriculum entity for binding, exposing its Id read-only and a Title that writes through
 * to the entity.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public class CurriculumModel : ObservableObject
    {
        public Curriculum Entity { get; }

        public CurriculumModel(Curriculum entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;

        public string Title
        {
            get => Entity.Title;
            // The setter raises PropertyChanged on every set, even when the title is unchanged.
            set 
            { 
                Entity.Title = value;
                OnPropertyChanged(); 
            }
        }
    }
}
