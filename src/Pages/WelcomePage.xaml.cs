using System.Windows.Controls;

namespace SchoolUI.Pages;

/// <summary>
/// The landing page after login; it has no model.
/// </summary>
public partial class WelcomePage : UserControl
{
    public WelcomePage()
    {
        InitializeComponent();
    }
}
