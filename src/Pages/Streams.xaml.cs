/*
 * Creates a StreamPageModel for this page, sets it as the data context for bindings, then loads it
 * asynchronously once the control is in the visual tree.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Streams : UserControl
    {
        private readonly StreamPageModel _pageModel;

        public Streams()
        {
            InitializeComponent();
            _pageModel = new StreamPageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
