/*
 * Binds the Rcards view to a new RcardsPageModel and loads its data asynchronously from the Loaded
 * handler.
 */
using System.Windows.Controls;
using System.Windows;
using SchoolUI.PageModels;

namespace SchoolUI.Pages;

public partial class Rcards : UserControl
{
    private readonly RcardsPageModel _pageModel;

    public Rcards()
    {
        InitializeComponent();

        _pageModel =  new RcardsPageModel();
        DataContext = _pageModel;

        Loaded += Ac_Loaded;
    }

    private async void Ac_Loaded(object sender, RoutedEventArgs e)
    {
        // The constructor cannot await, so loading happens here; it reruns whenever WPF raises
        // Loaded again.
        await _pageModel.InitializeAsync();
    }

    private void StackPanel_ManipulationInertiaStarting(object sender, System.Windows.Input.ManipulationInertiaStartingEventArgs e)
    {
    }

}
