/*
 * Each page builds its own TransportationPageModel, so no state carries between instances. The
 * model's InitializeAsync runs on every Loaded event, including after the page is re-added.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Transports : UserControl
    {
        private readonly TransportationPageModel _pageModel;

        public Transports()
        {
            InitializeComponent();
            _pageModel = new TransportationPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
