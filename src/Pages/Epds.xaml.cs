/*
 * Builds a fresh EpdsPageModel as the DataContext and awaits its InitializeAsync from the Loaded
 * handler, so loading starts only after the XAML tree exists.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Epds : UserControl
    {
        private readonly EpdsPageModel _pageModel;

        public Epds()
        {
            InitializeComponent();
            _pageModel = new EpdsPageModel();
            DataContext = _pageModel;

            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
