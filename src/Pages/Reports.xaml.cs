/*
 * Binds a new ReportsPageModel to the page and starts its asynchronous load from the Loaded event
 * rather than from the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Reports : UserControl
    {
        private readonly ReportsPageModel _pageModel;

        public Reports()
        {
            InitializeComponent();
            _pageModel = new ReportsPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        /// <summary>
        /// Async void fits the handler signature, so a load failure reaches no caller.
        /// </summary>
        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
