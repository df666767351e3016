using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;
using SchoolUI.Utilities;

namespace SchoolUI.Pages;

public partial class StudentDetails : UserControl
{
    private readonly StudentDetailPageModel _pageModel = new();

    /// <summary>
    /// The selection is read once here; the list page stores it before navigating.
    /// </summary>
    public StudentDetails()
    {
        InitializeComponent();
        DataContext = _pageModel;

        var selection = AppContextStore.SelectedStudent;
        if (selection != null)
        {
            _pageModel.InitializeAsync(selection, false);
        }
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        (Application.Current.MainWindow as MainWindow)?.NavigateTo<Students>();
    }
}
