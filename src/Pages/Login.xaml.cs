/*
 * Login view whose new LoginPageModel is the binding source; the code-behind feeds the typed
 * password into the model and switches the main window to the Register or Account pages.
 */
using System.Windows;
using System.Windows.Controls;
using SchoolUI.PageModels;

namespace SchoolUI.Pages
{
    public partial class Login : UserControl
    {
        private readonly LoginPageModel _pageModel;

        public Login()
        {
            InitializeComponent();
            _pageModel = new LoginPageModel();
            DataContext = _pageModel;
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be data-bound, so every
        /// change is copied into the model by hand.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LoginPageModel pageModel)
            {
                pageModel.Password = ((PasswordBox)sender).Password;
            }
        }

        /// <summary>
        /// The conditional cast means the click does nothing when the main window is missing or is
        /// not a MainWindow.
        /// </summary>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow)?.NavigateTo<Register>();
        }

        private void Account_Click(object sender, RoutedEventArgs e)
        {
            (Application.Current.MainWindow as MainWindow)?.NavigateTo<Account>();
        }
    }
}
