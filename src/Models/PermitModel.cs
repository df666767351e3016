/*
 * Wraps a Permit entity so its module link and six boolean permission flags can be bound and
 * toggled. Every setter writes through to the entity and raises a notification for that property
 * only. The class is not partial and declares no generated view state, so the entity reference is
 * the only data it holds.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public class PermitModel(Permit entity) : ObservableObject
    {
        /// <summary>
        /// Fixed at construction. All properties read and write this instance, so the entity's
        /// state is the model's state.
        /// </summary>
        public Permit Entity { get; } = entity;
      
        public int Id => Entity.Id;

        public int? ProfileId
        {
            get => Entity.ProfileId;
            set
            {
                Entity.ProfileId = value;
                OnPropertyChanged();
            }
        }

        public int? ModuleId
        {
            get => Entity.ModuleId;
            set
            {
                Entity.ModuleId = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// ModuleName is a non-nullable string, and its setter stores whatever it receives without
        /// a check.
        /// </summary>
        public string ModuleName
        {
            get => Entity.ModuleName;
            set
            {
                Entity.ModuleName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each flag setter changes only its own flag. Setting CanView leaves CanAdd, CanEdit and
        /// the rest untouched, so the six flags can hold any combination.
        /// </summary>
        public bool CanView
        {
            get => Entity.CanView;
            set
            {
                Entity.CanView = value;
                OnPropertyChanged();
            }
        }
        public bool CanAdd
        {
            get => Entity.CanAdd;
            set
            {
                Entity.CanAdd = value;
                OnPropertyChanged();
            }
        }
        public bool CanEdit
        {
            get => Entity.CanEdit;
            set
            {
                Entity.CanEdit = value;
                OnPropertyChanged();
            }
        }
        public bool CanDelete
        {
            get => Entity.CanDelete;
            set
            {
                Entity.CanDelete = value;
                OnPropertyChanged();
            }
        }
        public bool CanArchive
        {
            get => Entity.CanArchive;
            set
            {
                Entity.CanArchive = value;
                OnPropertyChanged();
            }
        }
        public bool CanUnarchive
        {
            get => Entity.CanUnarchive;
            set
            {
                Entity.CanUnarchive = value;
                OnPropertyChanged();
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
    }
}
