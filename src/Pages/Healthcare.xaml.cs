/*
 * Sets a freshly built HealthcarePageModel as the binding source and awaits its InitializeAsync
 * from the Loaded handler once the visual tree is ready.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Healthcare : UserControl
    {
        private readonly HealthcarePageModel _pageModel;

        public Healthcare()
        {
            InitializeComponent();
            _pageModel = new HealthcarePageModel();
            DataContext = _pageModel;

            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
