/*
 * Drives the staff detail screen for one employee: it lists that employee's station records
 * (department, position, salary) from the in-memory AppCache, filters them, and sends add, update,
 * archive, unarchive and delete requests to the API. InitializeAsync is the entry point. It
 * reloads the cache, builds the department and position dropdowns through InitializeOnceAsync,
 * then fills EmployeeStations through StationsLoad. Each of the five mutating commands checks the
 * API key and school id and calls an API helper; on success with returned data, it copies that
 * JSON into the local database and reruns InitializeAsync. The _isInitialized flag is shared by
 * all of these, and while it is false the filter change handlers do not reload the list.
 */
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Utilities;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using System.Threading.Tasks;

namespace SchoolUI.PageModels;

public partial class StaffDetailPageModel : ObservableObject
{
    /// <summary>
    /// SelectedEmployee is the employee whose stations are shown: StationsLoad keeps only rows
    /// whose EmployeeId equals its Id, and the add and update payloads send its Id as employee.
    /// </summary>
    [ObservableProperty] EmployeeModel selectedEmployee;
    [ObservableProperty] EmployeeModel addEmployee;

    /// <summary>
    /// SelectedDepartment and SelectedPosition are the list filters, while AddDepartment and
    /// AddPosition back the add form; InitializeOnceAsync points all four at the "Select"
    /// placeholder item with Id -1.
    /// </summary>
    [ObservableProperty] DepartmentModel selectedDepartment;
    [ObservableProperty] DepartmentModel addDepartment;
    [ObservableProperty] PositionModel selectedPosition;
    [ObservableProperty] PositionModel addPosition;

    /// <summary>
    /// Salary belongs to the add form only; edits use EditSalary on the row model, and AddData
    /// rejects zero or negative values.
    /// </summary>
    [ObservableProperty] int salary;
    [ObservableProperty] bool isFormVisible;

    [ObservableProperty] string searchText;
    /// <summary>
    /// When off, rows whose IsArchived is "yes" in any letter case are hidden; each change reruns
    /// the filter once initialized.
    /// </summary>
    [ObservableProperty] bool includeArchived = false;
    
    /// <summary>
    /// Set once the dropdown lists are built. While false, the four On...Changed handlers skip
    /// reloading and InitializeAsync rebuilds the lists; the mutating commands clear it at the
    /// start and set it again in finally.
    /// </summary>
    private bool _isInitialized;

    [ObservableProperty] string message;
    /// <summary>
    /// IsVisible and IsBusy swap while AddData runs, and IsRefreshVisible and IsRefreshBusy swap
    /// while Refresh runs.
    /// </summary>
    [ObservableProperty] bool isVisible = true;
    [ObservableProperty] bool isBusy;
    [ObservableProperty] bool isRefreshVisible = true;
    [ObservableProperty] bool isRefreshBusy;
    [ObservableProperty] bool isFilterBusy;
    /// <summary>
    /// Starts true, drops to false while StationsLoad filters and returns to true when the new list
    /// is set, opposite to IsFilterBusy.
    /// </summary>
    [ObservableProperty] bool isScreenBusy = true;

    /// <summary>
    /// Replaced with a new collection on each completed filter pass rather than edited in place, so
    /// row model instances from earlier passes are not in it.
    /// </summary>
    [ObservableProperty] ObservableCollection<EmployeeStationModel> employeeStations = new();
    [ObservableProperty] ObservableCollection<DepartmentModel> departments = new();
    [ObservableProperty] ObservableCollection<PositionModel> positions = new();
    /// <summary>
    /// Row shown in the details panel; set by ToggleDetails and cleared by CloseDetails.
    /// </summary>
    [ObservableProperty] EmployeeStationModel selectedDetail;
    [ObservableProperty] bool isDetailsVisible;

    /// <summary>
    /// Token source of the latest StationsLoad run; a new run cancels the previous one through it.
    /// </summary>
    CancellationTokenSource _stFilterCts;



    /// <summary>
    /// Passed as the last argument to each of the four API helper calls.
    /// </summary>
    public string _module = "Staff Module";

    /// <summary>
    /// Does nothing without a selected employee. Clearing _isInitialized makes InitializeAsync
    /// rebuild the dropdowns, which resets the filters to "Select", and AppCache.IsInitialized is
    /// cleared before CacheInitializer runs.
    /// </summary>
    [RelayCommand]
    public async Task Refresh()
    {
        if (SelectedEmployee == null)
            return;

        IsRefreshVisible = false;
        IsRefreshBusy = true;

        _isInitialized = false;
        AppCache.IsInitialized = false;
        await CacheInitializer.InitializeAsync();

        await InitializeAsync(SelectedEmployee);

        IsRefreshVisible = true;
        IsRefreshBusy = false;
    }



    /// <summary>
    /// Entry point for the screen and the reload step after each successful change. Any exception
    /// is shown in a message box instead of being rethrown, so callers carry on after a failed
    /// load.
    /// </summary>
    public async Task InitializeAsync(EmployeeModel employee, bool forceReload = false)
    {
        try
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500);
            // Assigned before StationsLoad because the filter reads SelectedEmployee.Id at that
            // point.
            SelectedEmployee = employee;
            
            // After a mutating command _isInitialized is false here, so the dropdowns are rebuilt
            // and the filters go back to "Select".
            if (!_isInitialized || forceReload)
            {

                await InitializeOnceAsync();

                _isInitialized = true;
            }

            // Runs on every call, even when the dropdowns were kept, so the list reflects the
            // reloaded cache.
            await StationsLoad();


            

        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "An error occurred while initializing student data: " + ex.Message,
                "Initialization Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }
    }


    /// <summary>
    /// Builds the department and position lists from AppCache, each headed by a placeholder
    /// "Select" with Id -1, and selects that placeholder for both the filter and the add form.
    /// Example: two cached departments give a three-item list with "Select" at index 0. It returns
    /// early if the flag is already set after the 1.5-second pause.
    /// </summary>
    private async Task InitializeOnceAsync()
    {
        await Task.Delay(1500);
        if (_isInitialized)
            return;


        // Both lists are built on thread-pool tasks and awaited together; the properties are
        // assigned only after both finish.
        var departmentsTask = Task.Run(async () =>
        {
            var list = AppCache.Departments
                .Select(c => new DepartmentModel(c))
                .ToList();

            // Id -1 fails the Id > 0 checks in AddData and UpdateData, and the name "Select" is
            // treated by StationsLoad as no filter.
            var select = new DepartmentModel(new Department { Id = -1, Name = "Select" });
            list.Insert(0, select);

            return (new ObservableCollection<DepartmentModel>(list), select);
        });

        var positionsTask = Task.Run(async () =>
        {
            var list = AppCache.EmployeePositions
                .Select(c => new PositionModel(c))
                .ToList();

            var select = new PositionModel(new EmployeePosition { Id = -1, Name = "Select" });
            list.Insert(0, select);

            return (new ObservableCollection<PositionModel>(list), select);
        });

        await Task.WhenAll(departmentsTask, positionsTask);

        var (departmentCollection, selectedDep) = await departmentsTask;
        Departments = departmentCollection;
        // Assigned while _isInitialized is still false, so OnSelectedDepartmentChanged and
        // OnSelectedPositionChanged return without reloading.
        SelectedDepartment = selectedDep;
        AddDepartment = selectedDep;

        var (positionsCollection, selectedPos) = await positionsTask;
        Positions = positionsCollection;
        SelectedPosition = selectedPos;
        AddPosition = selectedPos;

        
        _isInitialized = true;

    }


    /// <summary>
    /// Rebuilds EmployeeStations from AppCache.EmployeeStations for the selected employee and
    /// current filters. Each call cancels the previous one and waits 100 ms first, so a burst of
    /// calls results in one pass from the last call. A cancelled run exits silently through the
    /// catch and leaves the busy flags for the newer run to reset.
    /// </summary>
    async Task StationsLoad()
    {

        _stFilterCts?.Cancel();
        _stFilterCts = new CancellationTokenSource();
        var token = _stFilterCts.Token;
            
        try
        {
            await Task.Delay(100, token);

            IsScreenBusy = false;
            IsFilterBusy = true;
            
            // Example: " Math " becomes "math" and matches a DepartmentName "Mathematics", since
            // Contains below ignores case.
            var searchTextChar = SearchText?.Trim().ToLower() ?? string.Empty;

            // Filter values are read once before filtering, so later changes don't mix into this
            // pass.
            var selectedDepartmentName = SelectedDepartment?.Name;
            var selectedPositionName = SelectedPosition?.Name;
            var selectedEmployeeId = SelectedEmployee?.Id;

            var list = AppCache.EmployeeStations;
            // Checked before and after filtering, so a superseded run never assigns its results.
            token.ThrowIfCancellationRequested();

            var stations = list
                .Where(b =>
                {
                
                    // The row must belong to the selected employee; this is combined with the
                    // other conditions by AND.
                    bool matchEmployee = b.EmployeeId == selectedEmployeeId;
                    
                    // An empty name or the "Select" placeholder disables the department filter;
                    // otherwise names must match exactly, including case.
                    bool matchDepartment = string.IsNullOrEmpty(selectedDepartmentName)
                                           || selectedDepartmentName == "Select"
                                           || b.DepartmentName == selectedDepartmentName;

                    bool matchPosition = string.IsNullOrEmpty(selectedPositionName)
                                         || selectedPositionName == "Select"
                                         || b.PositionName == selectedPositionName;
                    
                    // A null IsArchived counts as not archived, since null differs from "yes".
                    bool matchArchived = IncludeArchived
                                         || b.IsArchived?.ToLower() != "yes";

                    // An empty search matches every row; otherwise the text must appear in the
                    // position or department name, and a null name never matches.
                    bool matchSearch = string.IsNullOrWhiteSpace(searchTextChar)
                                       || b.PositionName?.Contains(searchTextChar, StringComparison.OrdinalIgnoreCase) == true
                                       || b.DepartmentName?.Contains(searchTextChar, StringComparison.OrdinalIgnoreCase) == true;

                    return matchDepartment && matchPosition && matchArchived && matchSearch && matchEmployee;
                })
                .Select(s => new EmployeeStationModel(s))
                .ToList();
            
            token.ThrowIfCancellationRequested();
            
            EmployeeStations = new ObservableCollection<EmployeeStationModel>(stations);
            
            
            
            IsScreenBusy = true;
            IsFilterBusy = false;
        }
        catch (OperationCanceledException)
        {
        }
    }
    

    [RelayCommand]
    void ToggleFormVisibility()
    {
        IsFormVisible = !IsFormVisible;
    }

    /// <summary>
    /// Opens the details for a row and seeds its edit fields. Department and position are looked up
    /// by Id in the current dropdown lists, giving null when no item matches. The salary string is
    /// parsed: "2500" becomes 2500, while null or non-numeric text becomes 0, which UpdateData
    /// rejects until a positive value is entered.
    /// </summary>
    [RelayCommand]
    void ToggleDetails(EmployeeStationModel cls)
    {
        // Returns only when the list is null; cls itself is not checked.
        if (EmployeeStations == null)
            return;

        SelectedDetail = cls;
        
        var depId = cls.DepartmentId;
        var pos_Id = cls.PositionId;


        cls.EditDepartment = Departments?.FirstOrDefault(y => y.Id == depId);
        cls.EditPosition = Positions?.FirstOrDefault(t => t.Id == pos_Id);
            
        cls.EditSalary = int.TryParse(cls.Salary, out var s) ? s : 0;

        IsDetailsVisible = true;
    }



    [RelayCommand]
    void CloseDetails()
    {
        IsDetailsVisible = false;
        SelectedDetail = null;
    }


    /// <summary>
    /// Creates a station for the selected employee from the add form. Validation and credential
    /// failures show a message and return, and finally still runs, restoring the busy flags, hiding
    /// the form and setting _isInitialized back to true.
    /// </summary>
    [RelayCommand]

    public async Task AddData()
    {
        try
        {
            IsVisible = false;
            IsBusy = true;
            _isInitialized = false;

            // A null selection and the placeholder both fail: a lifted comparison with null yields
            // false, and for Id -1, -1 > 0 is false, so the negation is true and the input is
            // rejected.
            if (!(AddDepartment?.Id > 0) || !(AddPosition?.Id > 0))
            {
                MessageBox.Show(
                    "All fields are required and must be valid.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );
                return;
            }

            
            if (Salary <= 0)
            {
                MessageBox.Show(
                    "Salary must be a positive integer greater than zero.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );
                return;
            }

            // schId is nullable; GetValueOrDefault turns null into 0, so missing and non-positive
            // ids are both rejected.
            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schId = await UserDataHelper.GetSchoolIdAsync();

            if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                return;
            }
            
            // Payload keys are school, employee, department, position and salary; employee is null
            // when no employee is selected.
            dynamic data = new ExpandoObject();
            
            data.school = schId.Value;
            data.employee = SelectedEmployee?.Id;
            data.department = AddDepartment?.Id;
            data.position = AddPosition?.Id;
            data.salary = Salary;

            var result = await ApiDataSaveHelper.SaveAndSyncAsync(
                data,
                "employee-stations",
                apiKey,
                schId.Value,
                _module);

            // Success without DataJson falls to the else branch and shows result.Message under an
            // error title. On success the local database is updated before InitializeAsync reloads
            // the cache and list.
            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeeStation>(result.DataJson);
                await InitializeAsync(SelectedEmployee);
                
                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "An unexpected error occurred: " + ex.Message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }
        finally
        {
            IsBusy = false;
            IsVisible = true;
            // The form closes in every outcome, including after a validation message.
            IsFormVisible = false;
            _isInitialized = true;
        }
    }
    
    /// <summary>
    /// Returns the row with that Id from the current list, or null when the list is null or nothing
    /// matches.
    /// </summary>
    private EmployeeStationModel GetClsById(int clsId)
    {
        if (EmployeeStations == null)
            return null;

        return EmployeeStations.FirstOrDefault(b => b.Id == clsId);
    }


    /// <summary>
    /// Sends the row's edit values as an update for record es.Id. Busy flags are set on es itself,
    /// so only that row shows progress; after a successful reload es is no longer in the list.
    /// </summary>
    [RelayCommand]
    public async Task UpdateData(EmployeeStationModel es)
    {
        try
        {
            es.IsVisible = false;
            es.IsBusy = true;
            _isInitialized = false;

            // Same Id > 0 rule as AddData, applied to the row's edit selections.
            if (!(es.EditDepartment?.Id > 0) || !(es.EditPosition?.Id > 0))
            {
                MessageBox.Show(
                    "All fields are required and must be valid.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );
                return;
            }
            
            if (es.EditSalary <= 0)
            {
                MessageBox.Show(
                    "Salary must be a positive integer greater than zero.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );
                return;
            }

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schId = await UserDataHelper.GetSchoolIdAsync();
            var updateId = es.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                return;
            }

            dynamic data = new ExpandoObject();
            
            data.school = schId.Value;
            // The employee comes from the screen's SelectedEmployee, not from the row.
            data.employee = SelectedEmployee?.Id;
            data.department = es.EditDepartment?.Id;
            data.position = es.EditPosition?.Id;
            data.salary = es.EditSalary;

            var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(
                data,
                "employee-stations",
                apiKey,
                schId.Value,
                updateId,
                _module);

            if (result.Success && result.DataJson != null)
            { 
                await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeeStation>(result.DataJson);
                await InitializeAsync(SelectedEmployee);
                
                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "An unexpected error occurred: " + ex.Message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }
        finally
        {
            es.IsBusy = false;
            es.IsVisible = true;
            _isInitialized = true;
            
            // InitializeAsync replaced EmployeeStations with new model instances, so es is no
            // longer in the list. Looking it up by Id reopens the details on the fresh row. After
            // a validation failure or an error, es itself is found and keeps its edits.
            var cls = GetClsById(es.Id);
            if (cls != null && !ReferenceEquals(cls, es))
            {
                ToggleDetails(cls);
            }
            
            // The panel is left open in every outcome, so after a validation failure the user can
            // correct the values in place.
            IsDetailsVisible = true;
        }
    }

    
    /// <summary>
    /// Archives the record without asking for confirmation. Whether the row is still listed after
    /// the reload depends on IncludeArchived and the archived value in the reloaded cache.
    /// </summary>
    [RelayCommand]
    public async Task ArchiveData(EmployeeStationModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schId = await UserDataHelper.GetSchoolIdAsync();
            var archiveId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                return;
            }

            var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(
                nameof(EmployeeStation),
                "archive-data",
                "employee-stations",
                apiKey,
                schId.Value,
                archiveId,
                _module);

            if (result.Success && result.DataJson != null)
            { 
                await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeeStation>(result.DataJson);
                await InitializeAsync(SelectedEmployee);

                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "An error occurred: " + ex.Message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }
        finally
        {
            // Flags are reset on data, which may no longer be in the list after the reload.
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }


    /// <summary>
    /// Follows the same steps as ArchiveData through ApiDataRecoveryHelper with "recover-data":
    /// credential check, sync and reload.
    /// </summary>
    [RelayCommand]
    public async Task UnarchiveData(EmployeeStationModel data)
    {
        try
        {
            data.IsVisible = false; 
            data.IsBusy = true;
            _isInitialized = false;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schId = await UserDataHelper.GetSchoolIdAsync();
            var archiveId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                return;
            }

            var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(
                nameof(EmployeeStation),
                "recover-data",
                "employee-stations",
                apiKey,
                schId.Value,
                archiveId,
                _module);

            if (result.Success && result.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeeStation>(result.DataJson);
                await InitializeAsync(SelectedEmployee);

                MessageBox.Show(
                    result.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
            else
            {
                MessageBox.Show(
                    result.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "An error occurred: " + ex.Message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    
    /// <summary>
    /// Asks for Yes/No confirmation before calling the API. Busy flags are set before the dialog,
    /// so the row shows busy while it is open, and a No answer returns through finally, which
    /// restores them.
    /// </summary>
    [RelayCommand]
    public async Task DeleteData(EmployeeStationModel data)
    {
        try
        {
            data.IsVisible = false;
            data.IsBusy = true;
            _isInitialized = false;

            var result = MessageBox.Show(
                "This action will permanently delete the record and any connected data.\n" +
                "It's safer to archive if linked to other data.\n\n" +
                "Are you sure you want to permanently delete this record?",
                "Warning!",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning
            );

            if (result != MessageBoxResult.Yes)
                return;

            var apiKey = await UserDataHelper.GetApiKeyAsync();
            var schId = await UserDataHelper.GetSchoolIdAsync();
            var deleteId = data.Id;

            if (string.IsNullOrWhiteSpace(apiKey) || schId.GetValueOrDefault() <= 0)
            {
                MessageBox.Show(
                    "API key or School ID is missing.",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                return;
            }

            var response = await ApiDataDeletionHelper.DeleteAndSyncAsync(
                nameof(EmployeeStation),
                "delete-data",
                "employee-stations",
                apiKey,
                schId.Value,
                deleteId,
                _module);

            if (response.Success && response.DataJson != null)
            {
                await LocalDbSyncHelper.SyncToLocalDbAsync<EmployeeStation>(response.DataJson);
                await InitializeAsync(SelectedEmployee);

                MessageBox.Show(
                    response.Message,
                    "Success",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information
                );
            }
            else
            {
                MessageBox.Show(
                    response.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "An error occurred: " + ex.Message,
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }
        finally
        {
            data.IsBusy = false;
            data.IsVisible = true;
            _isInitialized = true;
        }
    }

    
    
    
    /// <summary>
    /// Change hooks from the ObservableProperty generator, called after the property takes a new
    /// value. Each starts StationsLoad without awaiting it; the cancellation in StationsLoad lets a
    /// newer change replace an older pass. They are skipped while _isInitialized is false, so setup
    /// and mutations don't trigger extra passes.
    /// </summary>
    partial void OnSelectedDepartmentChanged(DepartmentModel value)
    {
        if (!_isInitialized) return;
        StationsLoad();
    }
    
    partial void OnSelectedPositionChanged(PositionModel value)
    {
        if (!_isInitialized) return;
        StationsLoad();
    }

    /// <summary>
    /// SearchText changes that come less than 100 ms apart collapse into one pass through the delay
    /// in StationsLoad.
    /// </summary>
    partial void OnSearchTextChanged(string value)
    {
        if (!_isInitialized) return;
        StationsLoad();
    }
    
    partial void OnIncludeArchivedChanged(bool value)
    {
        if (!_isInitialized) return;
        StationsLoad();
    }
}
