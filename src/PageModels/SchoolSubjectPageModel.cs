/*
 * Backs a subjects screen. It builds a department picker and a filtered subject list from
 * AppCache, and sends add, update, archive, unarchive and delete requests through the Api*Helper
 * classes. After each successful write it stores the returned JSON in the local database and
 * rebuilds the lists. InitializeAsync reloads the cache, fills the department list and then calls
 * SubjectsLoad, which the search and archive toggles also re-run once _isInitialized is true. Each
 * write command clears _isInitialized while it runs and sets it again in finally, so filter
 * changes made during a save don't trigger a reload.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Pages;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class SchoolSubjectPageModel : ObservableObject
    {
        #region Properties

        /// <summary>
        /// SubjectsLoad replaces this with a new collection on every run instead of changing items
        /// in place, so bindings see a property change.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SubjectModel> subjects;

        /// <summary>
        /// After InitializeAsync, the first item is a "Select" placeholder whose Id is -1.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SubjectDepartmentModel> subjectDepartments;

        /// <summary>
        /// InitializeAsync resets this to the placeholder. AddData rejects any Id of 0 or less, so
        /// the placeholder fails validation.
        /// </summary>
        [ObservableProperty]
        private SubjectDepartmentModel selectedSubjectDepartment;

        [ObservableProperty]
        private string subjectName;

        [ObservableProperty]
        private bool isFormVisible;

        [ObservableProperty]
        private bool isBusy;

        [ObservableProperty]
        private bool isFilterBusy;

        [ObservableProperty]
        private string message;

        /// <summary>
        /// Controls whether search or archive-toggle changes reload the list, and whether
        /// InitializeAsync rebuilds anything past the cache reload.
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// Passed as the module label to every API helper call below.
        /// </summary>
        public string _module = "Subjects Module";

        [ObservableProperty]
        private bool isRefreshBusy;

        [ObservableProperty]
        private string searchText;

        [ObservableProperty]
        private bool includeArchived;

        [ObservableProperty]
        private SubjectModel selectedDetail;

        [ObservableProperty]
        private bool isDetailsVisible;

        [ObservableProperty]
        private bool isVisible = true;

        /// <summary>
        /// Starts true. SubjectsLoad sets it false while it filters and back to true once the new
        /// list is in place.
        /// </summary>
        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// Holds the source for the most recent SubjectsLoad run. A new run cancels it before
        /// replacing it.
        /// </summary>
        private CancellationTokenSource _subjectFilterCts;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        #endregion

        #region Commands

        /// <summary>
        /// Hides the refresh button while it works. Clearing _isInitialized lets InitializeAsync do
        /// a full rebuild instead of returning early.
        /// </summary>
        [RelayCommand]
        public async Task Refresh()
        {
            IsRefreshVisible = false;
            IsRefreshBusy = true;
            _isInitialized = false;

            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            await InitializeAsync();

            IsRefreshVisible = true;
            IsRefreshBusy = false;
        }

        /// <summary>
        /// Every call resets and reloads the cache and then waits 1.5 seconds, even when
        /// _isInitialized is already true. The flag only decides whether the department and subject
        /// lists are rebuilt afterwards.
        /// </summary>
        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();
            await Task.Delay(1500);

            // When this returns early, the lists keep their previous contents. The write commands
            // clear the flag first, so the InitializeAsync calls they make always rebuild.
            if (_isInitialized)
                return;


            // Builds the department list on a thread-pool thread and returns it together with the
            // placeholder, so the placeholder can be selected by reference afterwards.
            var subDeptTask = Task.Run(async () =>
            {
                var list = AppCache.SubjectDepartments
              .Select(x => new SubjectDepartmentModel(x))
              .ToList();

                // A placeholder entity that stands for no department chosen yet; Id -1 keeps it
                // apart from real departments.
                var defaultDept = new SubjectDepartmentModel(new Data.Entities.SubjectDepartment
                {
                    Id = -1,
                    DepartmentName = "Select"
                });

                // Inserted at index 0 so the picker lists the placeholder first.
                list.Insert(0, defaultDept);

                return (new ObservableCollection<SubjectDepartmentModel>(list), defaultDept);
            });

            await Task.WhenAll(subDeptTask);

            var (subDeptList, defaultSubDept) = await subDeptTask;



            SubjectDepartments = subDeptList;


            // Selecting the placeholder clears any earlier choice, for example after AddData has
            // saved a subject.
            SelectedSubjectDepartment = defaultSubDept;


            // Set before SubjectsLoad runs, so edits to the search box during the load already
            // trigger their own reload.
            _isInitialized = true;

            // Load subjects
            await SubjectsLoad();
        }

        /// <summary>
        /// Debounced filter over AppCache.Subjects. Each call cancels the previous one, so only the
        /// latest search or toggle state fills Subjects.
        /// </summary>
        private async Task SubjectsLoad()
        {
            _subjectFilterCts?.Cancel();
            _subjectFilterCts = new CancellationTokenSource();
            var token = _subjectFilterCts.Token;

            try
            {
                // The 100 ms wait lets quick edits cancel each other. Typing "m" then "a" within
                // 100 ms cancels the "m" run during this delay, and only the "ma" run filters.
                await Task.Delay(100, token);

                IsScreenBusy = false;
                IsFilterBusy = true;

                // Trimmed and lowercased for case-insensitive matching. It is null when SearchText
                // is null, which counts as no search.
                var searchTextChar = SearchText?.Trim().ToLower();

                var sourceData = AppCache.Subjects;

                token.ThrowIfCancellationRequested(); // ✅ Cancel check

                // A subject is kept when it is not archived, or archived subjects are included,
                // and it matches the search. IsArchived counts as archived only when it equals
                // "yes" in any case, so a null value counts as not archived. The search matches a
                // substring of the name or department name: " Math " becomes "math" and matches
                // "Mathematics" or a department "Applied Math".
                var result = sourceData.Where(b =>
                    (IncludeArchived || b.IsArchived?.ToLower() != "yes") &&
                    (string.IsNullOrWhiteSpace(searchTextChar) ||
                     (b.Name?.ToLower().Contains(searchTextChar) == true) ||
                     (b.DepartmentName?.ToLower().Contains(searchTextChar) == true))
                ).Select(a => new SubjectModel(a)).ToList();

                // Checked again so a run cancelled during filtering doesn't overwrite the list
                // from a newer run.
                token.ThrowIfCancellationRequested(); // ✅ Cancel check

                Subjects = new ObservableCollection<SubjectModel>(result);

                IsScreenBusy = true;
                IsFilterBusy = false;
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Shows or hides the add-subject form.
        /// </summary>
        [RelayCommand]
        private void ToggleFormVisibility()
        {
            IsFormVisible = !IsFormVisible;
        }

        /// <summary>
        /// Opens the details panel for a subject. It copies the name and department into its Edit*
        /// fields, so edits go there and Name and DepartmentId stay unchanged until the server
        /// confirms.
        /// </summary>
        [RelayCommand]
        private void ToggleDetails(SubjectModel cls)
        {
            if (Subjects == null)
                return;
            SelectedDetail = cls;
            var subdid = cls.DepartmentId;
            // Matched by DepartmentId against the loaded departments. With no match this is null,
            // and UpdateData will then fail validation.
            cls.EditSubjectDepartment = SubjectDepartments?.FirstOrDefault(t => t.Id == subdid);
            cls.EditSubjectName = cls.Name;
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            // Clearing SelectedDetail also drops the reference to the subject being edited.
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        [RelayCommand]
        public async Task AddData()
        {
            try
            {
                // Set the UI state
                IsVisible = false;
                IsBusy = true;
                // Cleared for the duration of the save, so search changes don't reload mid-save
                // and the InitializeAsync call below does a full rebuild.
                _isInitialized = false;

                // Validate input
                if (SelectedSubjectDepartment?.Id is not int deptId || deptId <= 0 ||
                    string.IsNullOrWhiteSpace(SubjectName))
                {
                    // Shown when no real department is selected or the name is blank. The finally
                    // block still runs, which also hides the form.
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Get API key and school ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                // School ID is nullable and must be positive; a missing key or ID stops the save
                // before any request is sent.
                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var requestBody = new
                {
                    school_id = schoolId.Value,
                    department_id = SelectedSubjectDepartment.Id,
                    name = SubjectName,

                };

                // Adjust the route for other modules
                var result = await ApiDataSaveHelper.SaveAndSyncAsync(requestBody, "subjects", apiKey, schoolId.Value, _module);

                // Success needs both the success flag and returned JSON; either one missing is
                // treated as a failure and shows the server message.
                if (result.Success && result.DataJson != null)
                {
                    // The local write comes before InitializeAsync, so the cache reload below runs
                    // after the returned record has been stored.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Subject>(result.DataJson);

                    SubjectName = string.Empty;
                    IsFormVisible = false;
                    // Rebuilds both lists and resets the department picker to the placeholder.
                    await InitializeAsync();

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
                IsBusy = false;
                IsVisible = true;
                IsFormVisible = false;
                // Restored on every path, including validation failures and exceptions, so
                // filtering works again afterwards.
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Returns the subject with the given Id from the current list, or null when the list isn't
        /// loaded or has no such Id.
        /// </summary>
        private SubjectModel? GetClsById(int clsId)
        {
            if (Subjects == null)
                return null;
            return Subjects.FirstOrDefault(b => b.Id == clsId);
        }

        /// <summary>
        /// Saves the Edit* values that ToggleDetails prepared for the subject. Only that subject's
        /// busy and visible flags are changed while it runs.
        /// </summary>
        [RelayCommand]
        public async Task UpdateData(SubjectModel subject)
        {
            try
            {
                // Set the UI state
                subject.IsVisible = false;
                subject.IsBusy = true;
                _isInitialized = false;

                // Validate input
                if (subject.EditSubjectDepartment?.Id is not int deptId || deptId <= 0 ||
                    string.IsNullOrWhiteSpace(subject.EditSubjectName))
                {
                    MessageBox.Show("All fields are required and must be valid.", "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // Get API key and school ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();

                var Id = subject.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var requestBody = new
                {
                    school_id = schoolId.Value,
                    department_id = subject.EditSubjectDepartment.Id,
                    name = subject.EditSubjectName,
                };

                // Adjust the route for other modules
                var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(requestBody, "subjects", apiKey, schoolId.Value, Id, _module);

                if (result.Success && result.DataJson != null)
                {
                    // The subject record is written first. The two reloads that follow refresh
                    // dependent tables before the lists are rebuilt.
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Subject>(result.DataJson);

                    // These tables rely on this Table.
                    await RefetchData.ReloadTableAsync<Data.Entities.Class>("classes");
                    await RefetchData.ReloadTableAsync<Data.Entities.CourseUnit>("courseunits");

                    // Replaces Subjects with new SubjectModel instances, so the subject passed in
                    // is no longer the one in the list.
                    await InitializeAsync();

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
                subject.IsBusy = false;
                subject.IsVisible = true;
                _isInitialized = true;

                // Finds the rebuilt instance by Id and runs ToggleDetails again, so the panel and
                // its Edit* fields show the fresh object. When the lookup fails, SelectedDetail
                // stays on the old instance.
                var updatedClsModel = GetClsById(subject.Id);
                if (updatedClsModel is not null && !ReferenceEquals(updatedClsModel, subject))
                {
                    ToggleDetails(updatedClsModel);
                }
                // The details panel is kept open on every path, including validation failure and
                // errors.
                IsDetailsVisible = true;
            }
        }

        /// <summary>
        /// Archives without asking for confirmation. The request body names the model and the route
        /// carries the subject Id.
        /// </summary>
        [RelayCommand]
        public async Task ArchiveData(SubjectModel subject)
        {
            try
            {
                // Set the UI state
                subject.IsVisible = false;
                subject.IsBusy = true;
                _isInitialized = false;


                // Get API key and school ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = subject.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var requestBody = new
                {
                    model = "Subject"
                };

                // Adjust the route for other modules
                var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(requestBody, "archive-data", "subjects", apiKey, schoolId.Value, Id, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Subject>(result.DataJson);

                    // The rebuild applies the archive filter again, so what the list shows
                    // afterwards depends on IncludeArchived.
                    await InitializeAsync();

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
                subject.IsBusy = false;
                subject.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Mirrors ArchiveData using the recovery helper and route. The rebuilt list is filtered
        /// with the current IncludeArchived setting.
        /// </summary>
        [RelayCommand]
        public async Task UnarchiveData(SubjectModel subject)
        {
            try
            {
                // Set the UI state
                subject.IsVisible = false;
                subject.IsBusy = true;
                _isInitialized = false;


                // Get API key and school ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = subject.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var requestBody = new
                {
                    model = "Subject"
                };

                // Adjust the route for other modules
                var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(requestBody, "recover-data", "subjects", apiKey, schoolId.Value, Id, _module);

                if (result.Success && result.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Subject>(result.DataJson);

                    await InitializeAsync();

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
                subject.IsBusy = false;
                subject.IsVisible = true;
                _isInitialized = true;
            }
        }

        /// <summary>
        /// Asks for confirmation before it sends any request. After a successful delete it reloads
        /// dependent tables, as UpdateData does.
        /// </summary>
        [RelayCommand]
        public async Task DeleteData(SubjectModel subject)
        {
            try
            {
                // Set the UI state
                subject.IsVisible = false;
                subject.IsBusy = true;
                _isInitialized = false;

                var result = MessageBox.Show(
    "This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\n" +
    "It's safer to archive the record if it's linked to other data you may still need.\n\n" +
    "Are you sure you want to permanently delete this record?",
    "Warning!",
    MessageBoxButton.YesNo,
    MessageBoxImage.Warning
);

                // Any answer other than Yes ends the command, but the finally block still runs and
                // closes the details panel.
                if (result != MessageBoxResult.Yes)
                    return;

                // Get API key and school ID
                var apiKey = await UserDataHelper.GetApiKeyAsync();
                var schoolId = await UserDataHelper.GetSchoolIdAsync();
                var Id = subject.Id;

                if (string.IsNullOrWhiteSpace(apiKey) || schoolId == null || schoolId <= 0)
                {
                    MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Build request payload
                var requestBody = new
                {
                    model = "Subject"
                };

                // Adjust the route for other modules
                var delresult = await ApiDataDeletionHelper.DeleteAndSyncAsync(requestBody, "delete-data", "subjects", apiKey, schoolId.Value, Id, _module);

                if (delresult.Success && delresult.DataJson != null)
                {
                    await LocalDbSyncHelper.SyncToLocalDbAsync<Data.Entities.Subject>(delresult.DataJson);

                    // These tables rely on this Table.
                    await RefetchData.ReloadTableAsync<Data.Entities.Class>("classes");
                    await RefetchData.ReloadTableAsync<Data.Entities.CourseUnit>("courseunits");

                    await InitializeAsync();

                    MessageBox.Show(delresult.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(delresult.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                subject.IsBusy = false;
                subject.IsVisible = true;
                _isInitialized = true;
                // Cleared on every path, including a cancelled confirmation, so the panel never
                // keeps a subject that may have been deleted.
                SelectedDetail = null;
                IsDetailsVisible = false;
            }
        }

        /// <summary>
        /// Stores the subject in AppContextStore for the SubjectDetail page to read, then
        /// navigates. When the main window isn't a MainWindow, the subject is still stored but no
        /// navigation happens.
        /// </summary>
        [RelayCommand]
        private void SubjectDetailsAsync(SubjectModel subject)
        {
            if (subject is null) return;

            AppContextStore.SelectedSubject = subject;

            if (Application.Current.MainWindow is MainWindow appWindow)
                appWindow.NavigateTo<SubjectDetail>();
        }

        #endregion
        #region On Changed

        /// <summary>
        /// Generated change hook for SearchText. It is skipped before the first load and while a
        /// write command runs. The returned task is discarded because SubjectsLoad handles its own
        /// cancellation.
        /// </summary>
        partial void OnSearchTextChanged(string? value)
        {
            if (!_isInitialized)
                return;

            _ = SubjectsLoad();
        }

        /// <summary>
        /// Same gating as the search hook, so toggling archived subjects re-filters the cached data
        /// without calling the server.
        /// </summary>
        partial void OnIncludeArchivedChanged(bool value)
        {
            if (!_isInitialized)
                return;

            _ = SubjectsLoad();
        }
        #endregion
    }
}
