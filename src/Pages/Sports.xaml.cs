/*
 * Binds the Sports view to a new SportsPageModel and awaits its initialization in the Loaded
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Sports : UserControl
    {
        private readonly SportsPageModel _pageModel;

        public Sports()
        {
            InitializeComponent();
            _pageModel = new SportsPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs again each time WPF raises Loaded for this control.
            await _pageModel.InitializeAsync();
        }
    }
}
