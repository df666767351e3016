using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SchoolUI.Pages;
using SchoolUI.Utilities;

namespace SchoolUI
{
    /// <summary>
    /// The shell: the sidebar and the content area that shows one page at a time. It opens on the
    /// Login page.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Sidebar.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Sidebar_Click));
            ApplyPermissions();
            NavigateTo<Login>();
        }

        public void NavigateTo<T>() where T : UserControl, new()
        {
            var page = PageCacheService.GetPage<T>();
            MainContentArea.Content = page;
            // Register and Account keep the sidebar as it is: hidden when opened from Login, shown from the sidebar.
            Sidebar.Visibility = page is Login ? Visibility.Collapsed : page is Register or Account ? Sidebar.Visibility : Visibility.Visible;
        }

        /// <summary>
        /// Shows only the sidebar entries whose module (the entry's Tag) the user may view; entries
        /// with no module stay shown.
        /// </summary>
        public void ApplyPermissions()
        {
            foreach (var entry in Sidebar.Entries.Children.OfType<Button>())
            {
                if (entry.Tag is string module)
                    entry.Visibility = PermissionManager.CanView(module) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A sidebar entry names its page in CommandParameter; the credentials page opens only
        /// after the admin password is proven.
        /// </summary>
        private async void Sidebar_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is not Button { CommandParameter: Type page })
                return;
            if (page == typeof(Epds) && !await CredentialsAccessHelper.VerifyAsync())
                return;
            GetType().GetMethod(nameof(NavigateTo))!.MakeGenericMethod(page).Invoke(this, null);
        }
    }
}
