using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class WorkAttendances : UserControl
    {
        private readonly WorkAttendancePageModel _pageModel;

        public WorkAttendances()
        {
            InitializeComponent();
            _pageModel = new WorkAttendancePageModel();
            DataContext = _pageModel;

            Loaded += Ac_Loaded;
            // The clock that fills the time-in field stops when the page leaves the screen.
            Unloaded += (_, _) => _pageModel.StopClock();
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
