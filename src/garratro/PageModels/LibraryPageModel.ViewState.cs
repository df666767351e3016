/*
 * Holds the page's view state as source-generated observable properties: each annotated field gets
 * a public property that raises change notifications through ObservableObject, so bound views
 * update only when values are set through that property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows.Media;

namespace garratro.PageModels;

public partial class LibraryPageModel : ObservableObject
{
    public string _module = "Library Module";

    /// <summary>
    /// The generator names each property by capitalizing its field, so acolor is exposed as Acolor.
    /// </summary>
    [ObservableProperty]
    Brush acolor = Brushes.Transparent;
    [ObservableProperty]
    Brush bcolor = Brushes.DarkCyan;
    [ObservableProperty]
    Brush tcolorone = Brushes.DarkCyan;
    [ObservableProperty]
    Brush tcolortwo = Brushes.White;
    [ObservableProperty]
    bool isBooksContainerVisible = true;
    [ObservableProperty]
    bool isVisible = true;
    [ObservableProperty]
    bool isScreenBusy = true;
    /// <summary>
    /// Both dates are nullable and start at the day the model is created.
    /// </summary>
    [ObservableProperty]
    DateTime? addDate = DateTime.Today;
    [ObservableProperty]
    DateTime? dueDate = DateTime.Today;
    [ObservableProperty]
    Color activeBooks = Colors.White;
    [ObservableProperty]
    Color activeBooksText = Colors.Black;
    [ObservableProperty]
    Color activeBorrow = Colors.Gray;
    [ObservableProperty]
    Color activeBorrowText = Colors.White;
    [ObservableProperty]
    string imageButtonText = "Select Image";
    [ObservableProperty]
    Color imageButtonColor = Colors.Gray;
    [ObservableProperty]
    bool displayBooksList = true;

    [ObservableProperty]
    bool isRefreshVisible = true;

    /// <summary>
    /// Empty, because all initial state comes from the field initializers.
    /// </summary>
    public LibraryPageModel()
    {
    }
}
