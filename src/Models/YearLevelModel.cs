/*
 * Wraps a YearLevel entity for binding. It writes the name and number straight into the entity
 * with a change notification, and keeps two selection flags on the model only.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public partial class YearLevelModel : ObservableObject
    {
        public YearLevel Entity { get; }
        /// <summary>
        /// The generated IsSelected and IsEditSelected are independent of each other and of Entity.
        /// </summary>
        [ObservableProperty]
        bool isSelected;

        [ObservableProperty]
        bool isEditSelected;
        public YearLevelModel(YearLevel entity)
        {
            Entity = entity;
        }
        #region Base Entity Methods --------------------------------------------------------------------

        public int Id => Entity.Id;

        public string? LevelName
        {
            get => Entity.LevelName;
            set
            {
                Entity.LevelName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Nullable, so a level may have no number.
        /// </summary>
        public int? Number
        {
            get => Entity.Number;
            set
            {
                Entity.Number = value;
                OnPropertyChanged();
            }
        }

        #endregion
    }
}
