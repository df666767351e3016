/*
 * Uses a new SlipsPageModel as the DataContext and awaits its InitializeAsync from the Loaded
 * handler after the XAML content is built.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Slips : UserControl
    {
        private readonly SlipsPageModel _pageModel;

        public Slips()
        {
            InitializeComponent();
            _pageModel = new SlipsPageModel();
            DataContext = _pageModel;

            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
