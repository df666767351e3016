/*
 * Pairs the view with a new EventsPageModel as its binding source and defers the model's
 * asynchronous loading until the Loaded event rather than the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Events : UserControl
    {
        private readonly EventsPageModel _pageModel;

        public Events()
        {
            InitializeComponent();
            _pageModel = new EventsPageModel();
            DataContext = _pageModel;

            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
