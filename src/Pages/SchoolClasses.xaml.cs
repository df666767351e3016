/*
 * Creates a SchoolClassesPageModel, sets it as DataContext, and runs its asynchronous
 * initialization from the Loaded handler rather than the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class SchoolClasses : UserControl
    {
        private readonly SchoolClassesPageModel _pageModel;
        public SchoolClasses()
        {
            InitializeComponent();
            _pageModel = new SchoolClassesPageModel();
            DataContext = _pageModel;
            Loaded += Ac_Loaded;
        }
        /// <summary>
        /// Async void matches the event handler signature; if Loaded fires again on re-entry to the
        /// visual tree, initialization reruns.
        /// </summary>
        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
