/*
 * Exposes a SubjectDepartment entity to bindings: Id is read-only, and Name maps onto
 * DepartmentName, writing through and raising a change notification under the name Name.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Data.Entities;

namespace SchoolUI.Models
{
    public partial class SubjectDepartmentModel : ObservableObject
    {
        public SubjectDepartment Entity { get; }
        public SubjectDepartmentModel(SubjectDepartment entity)
        {
            Entity = entity;
        }

        public int Id => Entity.Id;
        public string Name
        {
            get => Entity.DepartmentName;
            set
            {
                Entity.DepartmentName = value;
                OnPropertyChanged(nameof(Name));
            }
        }

    }
}
