using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;
using SchoolUI.Utilities;

namespace SchoolUI.Pages;

public partial class SubjectDetail : UserControl
{
    private readonly SubjectDetailPageModel _pageModel = new();

    /// <summary>
    /// The selection is read once here; the list page stores it before navigating.
    /// </summary>
    public SubjectDetail()
    {
        InitializeComponent();
        DataContext = _pageModel;

        var selection = AppContextStore.SelectedSubject;
        if (selection != null)
        {
            _pageModel.InitializeAsync(selection, false);
        }
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        (Application.Current.MainWindow as MainWindow)?.NavigateTo<Subjects>();
    }
}
