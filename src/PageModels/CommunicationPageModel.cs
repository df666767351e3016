/*
 * Backs a WPF screen for composing a school email. It fills the year-level, department and
 * position pickers from AppCache, and each list starts with an added "All" entry whose Id is -1.
 * It turns the chosen recipient group into flags and keeps attachments picked in a file dialog in
 * memory as file name and Base64 pairs. AddData checks the form, fetches the API key and school
 * id, and packs the filters, text and attachments into an anonymous object sent through
 * ApiEmailHelper. On success it rebuilds the pickers and clears the form.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Utilities;
using SchoolUI.Data.Entities;
using System.Windows;
using Microsoft.Win32;

namespace SchoolUI.PageModels;

public partial class CommunicationPageModel : ObservableObject
{
    /// <summary>
    /// Stops InitializeAsync from rebuilding the picker lists when set. Refresh and AddData clear
    /// it to force a rebuild, and AddData's finally block sets it again.
    /// </summary>
    bool _isInitialized;

    /// <summary>
    /// IsParent, IsStaff and IsIndividual are worked out from AddRecipientGroup in LoadGroupAsync,
    /// so at most one of them is true.
    /// </summary>
    [ObservableProperty]
    bool isRefreshVisible = true, isRefreshBusy, isFormVisible, isVisible = true, includeArchived, isBusy, isFilterBusy, isScreenBusy = true, 
        includeWithBalance, isParent, isStaff, isIndividual;
    
    [ObservableProperty]
    ObservableCollection<YearLevelModel> yearLevels;

    [ObservableProperty]
    YearLevelModel selectedYearLevel;

    [ObservableProperty]
    ObservableCollection<DepartmentModel> departments;

    [ObservableProperty]
    DepartmentModel staffDepartment;

    [ObservableProperty]
    ObservableCollection<PositionModel> positions;

    [ObservableProperty]
    PositionModel staffPosition;

    public ObservableCollection<string?> DepartmentOptions { get; } =
    [
        "Administration",
        "Finance",
        "Human Resources",
        "IT",
        "Academics",
        "Admissions",
        "Library",
        "Support",
        "Sports",
        "Clubs & Societies"
    ];

    [ObservableProperty]
    string? addDepartment = "Administration";

    /// <summary>
    /// These strings must match the case labels in LoadGroupAsync; "All" matches none, which leaves
    /// all three group flags false.
    /// </summary>
    public ObservableCollection<string?> RecipientOptions { get; } =
    [
        "All",
        "Staff",
        "Parents",
        "Individual"
    ];

    [ObservableProperty]
    string? addRecipientGroup = "All";

    [ObservableProperty]
    string emailSubject;

    [ObservableProperty]
    string emailMessage;

    List<(string FileName, string Base64)> attachmentContents = [];

    [ObservableProperty]
    int selectedAttachmentCount;

    [ObservableProperty]
    bool existsAttachments;

    [RelayCommand]
    public async Task Refresh()
    {
        IsRefreshVisible = false;
        IsRefreshBusy = true;
        // Clearing both flags makes the cache reload and lets InitializeAsync rebuild the lists,
        // which puts every selection back to "All".
        _isInitialized = false;
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        await InitializeAsync();
        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }

    public async Task InitializeAsync()
    {
        // The cache flag is cleared on every call, so CacheInitializer reloads even when the lists
        // are already built and the guard below returns early.
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();
        // The delay comes before the guard, so every call waits 1.5 seconds, including calls that
        // then skip the rebuild.
        await Task.Delay(1500);

        if (_isInitialized)
            return;

        var gradesTask = Task.Run(async () =>
        {
            var yearLevelModels = AppCache.YearLevels
                .Select(x => new YearLevelModel(x)).ToList();
            // Id -1 marks the "All" entry; AddData sends "All" for any department or position
            // whose Id is not above zero.
            var allYearLevel = new YearLevelModel(new YearLevel { Id = -1, LevelName = "All" });
            yearLevelModels.Insert(0, allYearLevel);
            return (new ObservableCollection<YearLevelModel>(yearLevelModels), allYearLevel);
        });

        var departmentsTask = Task.Run(async () =>
        {
            var departmentModels = AppCache.Departments
                .Select(x => new DepartmentModel(x)).ToList();
            var allDepartment = new DepartmentModel(new Department { Id = -1, Name = "All" });
            departmentModels.Insert(0, allDepartment);
            return (new ObservableCollection<DepartmentModel>(departmentModels), allDepartment);
        });

        var positionsTask = Task.Run(async () =>
        {
            var positionModels = AppCache.EmployeePositions
                .Select(x => new PositionModel(x)).ToList();
            var allPosition = new PositionModel(new EmployeePosition { Id = -1, Name = "All" });
            positionModels.Insert(0, allPosition);
            return (new ObservableCollection<PositionModel>(positionModels), allPosition);
        });

        // The three lists are built on pool threads, and the bound properties are assigned only
        // after this await.
        await Task.WhenAll(gradesTask, departmentsTask, positionsTask);

        var (grades, allGrade) = await gradesTask;
        // Each rebuild sets the selection back to the "All" entry.
        YearLevels = grades; SelectedYearLevel = allGrade;

        var (depts, allDept) = await departmentsTask;
        Departments = depts; StaffDepartment = allDept;

        var (pos, allPos) = await positionsTask;
        Positions = pos; StaffPosition = allPos;

        _isInitialized = true;
    }

    async Task LoadGroupAsync()
    {
        // All three flags are cleared first, so a change of group leaves at most one flag set.
        IsParent = IsStaff = IsIndividual = false;

        switch (AddRecipientGroup)
        {
            case "Parents":
                IsParent = true;
                break;
            case "Staff":
                IsStaff = true;
                break;
            case "Individual":
                IsIndividual = true;
                break;
        }
    }

    partial void OnAddRecipientGroupChanged(string value)
    {
        // Not awaited, but LoadGroupAsync contains no await, so the flags are set before this
        // handler returns.
        LoadGroupAsync();
    }

    [RelayCommand]
    public async Task AddAttachmentsData()
    {
        try
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Select attachments",
                Multiselect = true,
                Filter = "All Files (*.*)|*.*"
            };

            // If the dialog is cancelled or returns no files, the earlier attachments stay as they
            // were.
            if (openFileDialog.ShowDialog() != true || openFileDialog.FileNames.Length == 0)
                return;

            ExistsAttachments = false;
            // A new pick replaces the earlier attachments rather than adding to them.
            attachmentContents.Clear();
            ExistsAttachments = true;
            foreach (var filePath in openFileDialog.FileNames)
            {
                using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                using var ms = new MemoryStream();
                await stream.CopyToAsync(ms);
                // Each file is read whole into memory, and Base64 grows it by a third: a
                // 3,000-byte file becomes 4,000 characters.
                var base64 = Convert.ToBase64String(ms.ToArray());
                var fileName = Path.GetFileName(filePath);
                attachmentContents.Add((fileName, base64));
            }

            // The count is set only after every file has been read.
            SelectedAttachmentCount = attachmentContents.Count;
        }
        catch (Exception ex)
        {
            MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    [RelayCommand]
    public void ClearAttachments()
    {
        attachmentContents.Clear();
        SelectedAttachmentCount = 0;
        ExistsAttachments = false;
    }

    [RelayCommand]
    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            // Cleared so that the InitializeAsync call after a successful send really rebuilds the
            // pickers.
            _isInitialized = false;

            // Only the department and the group are checked here, not the subject or the message.
            // This return still runs the finally block, which hides the form.
            if (string.IsNullOrWhiteSpace(AddDepartment) ||
                string.IsNullOrWhiteSpace(AddRecipientGroup))
            {
                MessageBox.Show("All fields are required and must be valid.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schoolId = await UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schoolId is null)
            {
                MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var dto = new
            {
                SchoolId = schoolId.Value,
                Department = AddDepartment,
                Subject = EmailSubject,
                StaffDepartment = StaffDepartment?.Id > 0 ? StaffDepartment.Id.ToString() : "All",
                StaffPosition = StaffPosition?.Id > 0 ? StaffPosition.Id.ToString() : "All",
                YearLevel = SelectedYearLevel?.LevelName,
                IncludeWithBalance = IncludeWithBalance ? "Yes" : "No",
                IncludeArchived = IncludeArchived ? "Yes" : "No",
                Message = EmailMessage,
                RecipientGroup = AddRecipientGroup,
                Attachments = attachmentContents.Select(a => new { a.FileName, a.Base64 }).ToList()
            };

            // The returned Success flag picks the branch below, and its Message is shown to the
            // user either way.
            var result = await ApiEmailHelper.EmailAndSyncAsync(
                dto,
                "school_emailers",
                apiKey,
                schoolId.Value
            );

            if (result.Success)
            {
                // The rebuild puts the filters back to "All" before the text and attachments are
                // cleared.
                await InitializeAsync();
                attachmentContents.Clear();
                EmailMessage = string.Empty;
                EmailSubject = string.Empty;
                SelectedAttachmentCount = 0;
                ExistsAttachments = false;
                MessageBox.Show(result.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show(result.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            // Runs on every exit, including the validation returns and exceptions. Setting
            // _isInitialized back to true makes later InitializeAsync calls skip the rebuild until
            // something clears it.
            IsBusy = false;
            IsVisible = true;
            IsFormVisible = false;
            _isInitialized = true;
        }
    }
}
