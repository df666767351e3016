/*
 * Binds the Results view to a StudentResultsPageModel and awaits the model's initialization
 * whenever the control raises Loaded, so data loads once it joins the visual tree.
 */
using System.Windows.Controls;
using System.Windows;
using SchoolUI.PageModels;

namespace SchoolUI.Pages;

public partial class Results : UserControl
{
    private readonly StudentResultsPageModel _pageModel;

    public Results()
    {
        InitializeComponent();
        _pageModel = new StudentResultsPageModel();
        DataContext = _pageModel;

        Loaded += Ac_Loaded;
    }

    private async void Ac_Loaded(object sender, RoutedEventArgs e)
    {
        await _pageModel.InitializeAsync();
    }
}
