/*
 * Binds the SchoolYearPage view to its SchoolYearPageModel and starts the model's load from
 * Loaded, after InitializeComponent and the DataContext are in place.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages;

public partial class SchoolYearPage : UserControl
{
    private readonly SchoolYearPageModel _pageModel;

    public SchoolYearPage()
    {
        InitializeComponent();
        _pageModel = new SchoolYearPageModel();
        DataContext = _pageModel;
        Loaded += Ac_Loaded;
    }

    private async void Ac_Loaded(object sender, RoutedEventArgs e)
    {
        await _pageModel.InitializeAsync();
    }
}
