/*
 * Code-behind only builds the XAML content; no page model is attached here.
 */
using System.Windows.Controls;

namespace SchoolUI.Pages;

public partial class Practices : UserControl
{
    public Practices()
    {
        InitializeComponent();
    }
}
