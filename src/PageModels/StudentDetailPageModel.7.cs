using CommunityToolkit.Mvvm.ComponentModel;
using SchoolUI.Models;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace SchoolUI.PageModels
{
    public partial class StudentDetailPageModel : ObservableObject
    {
        /// <summary>
        /// The toolkit turns each field into a public property with its first letter capitalized,
        /// such as Parents or SelectedParent. Bindings must use those names, and only setting the
        /// property, not the field, raises change notification.
        /// </summary>
        [ObservableProperty] private ObservableCollection<ParentModel> parents;
        [ObservableProperty] private ParentModel selectedParent;
        [ObservableProperty] private ObservableCollection<GuardianTypeModel> guardianTypes;
        [ObservableProperty] private GuardianTypeModel selectedGtype;
        [ObservableProperty] private bool isActiveGuardian;
        [ObservableProperty] private string studentImage;
        [ObservableProperty] private string studentImageButtonText;
        /// <summary>
        /// Color is a struct, so until it is set every channel is zero, including alpha, which
        /// draws the button fully transparent.
        /// </summary>
        [ObservableProperty] private Color studentImageButtonColor;
        [ObservableProperty] private string firstName;
        [ObservableProperty] private string middleName;
        [ObservableProperty] private string lastName;
        [ObservableProperty] private string gender;
        [ObservableProperty] private string birthDate;
        [ObservableProperty] private string age;
        [ObservableProperty] private string idNumber;
        [ObservableProperty] private string phoneOne;
        [ObservableProperty] private string phoneTwo;
        [ObservableProperty] private string emailAddress;
        [ObservableProperty] private string homeAddress;
        [ObservableProperty] private bool includeWithBalance;
        [ObservableProperty] private bool includeArchived;
        [ObservableProperty] private bool isCurrentGrade;
        [ObservableProperty] private bool isGradeFormVisible;
        [ObservableProperty] private bool isTuitionFormVisible;
        [ObservableProperty] private bool isClassFormVisible;
        [ObservableProperty] private bool isGuardianFormVisible;
        [ObservableProperty] private string searchText;
        /// <summary>
        /// Nullable so that paid and balance can be blank, which is different from zero.
        /// </summary>
        [ObservableProperty] private int? tuitionAmountPaid;
        [ObservableProperty] private int? tuitionAmountBal;
        [ObservableProperty] private bool isFilterBusy;
        [ObservableProperty] private bool isScreenBusy;
        [ObservableProperty] private bool isAdditionsFormVisible;
        [ObservableProperty] private string message;
        [ObservableProperty] private string classStatus;
        [ObservableProperty] private bool isVisible;
        [ObservableProperty] private bool isBusy;
        [ObservableProperty] private bool isRefreshVisible;
        [ObservableProperty] private bool isRefreshBusy;

    }
}
