/*
 * Constructs an ExamPageModel for binding and awaits its InitializeAsync when the control loads,
 * so bindings already point at the model before data arrives.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Exams : UserControl
    {
        private readonly ExamPageModel _pageModel;

        public Exams()
        {
            InitializeComponent();
            _pageModel = new ExamPageModel();
            DataContext = _pageModel;

            this.Loaded += Ac_Loaded;
        }

        private async void Ac_Loaded(object sender, RoutedEventArgs e)
        {
            await _pageModel.InitializeAsync();
        }
    }
}
