/*
 * Creates a ClassroomPageModel, makes it the DataContext for the XAML bindings, and defers its
 * asynchronous initialization to the control's Loaded event.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.Data;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Classrooms : UserControl
    {
        private readonly ClassroomPageModel _pageModel;

        public Classrooms()
        {
            InitializeComponent();
            _pageModel = new ClassroomPageModel();
            DataContext = _pageModel;
            Loaded += Classrooms_Loaded;
        }

        /// <summary>
        /// The handler is async void to match the event signature; awaiting keeps the UI responsive
        /// while the model initializes, and it runs again if Loaded repeats.
        /// </summary>
        private async void Classrooms_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
