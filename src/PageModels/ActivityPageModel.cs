/*
 * Filters the cached activity logs by search text and exposes the result as a bindable collection.
 * InitializeAsync rebuilds the shared cache, waits, loads the list, and only then sets
 * _isInitialized, so search-text edits start triggering reloads only after that. Refresh clears
 * both flags and runs the same path while it toggles the refresh indicators. LoadAlogsAsync
 * debounces: each call cancels the previous token source and waits 300 ms, so only the latest of a
 * quick series of calls filters.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System.Collections.ObjectModel;

namespace SchoolUI.PageModels
{
    public partial class ActivityPageModel : ObservableObject
    {
        [ObservableProperty]
        private ObservableCollection<ActivityLogModel> activityLogs;

        [ObservableProperty]
        private bool isRefreshVisible = true;

        [ObservableProperty]
        private bool isRefreshBusy = false;

        [ObservableProperty]
        private bool isScreenBusy = true;

        /// <summary>
        /// Stays false until a load finishes, so search edits made during initialization or a
        /// refresh don't start loads of their own.
        /// </summary>
        bool _isInitialized = false;

        [ObservableProperty]
        private string? searchText;

        partial void OnSearchTextChanged(string? value)
        {
            if (!_isInitialized)
                return;

            _ = LoadAlogsAsync();
        }

        [ObservableProperty]
        private bool isBusy = false;

        [ObservableProperty]
        private bool isFilterBusy = false;

        /// <summary>
        /// Belongs to the most recent LoadAlogsAsync call; replacing it cancels the pending delay
        /// of the call before.
        /// </summary>
        private CancellationTokenSource? _cuvFilterCts;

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

        public async Task InitializeAsync()
        {
            AppCache.IsInitialized = false;
            await CacheInitializer.InitializeAsync();

            await Task.Delay(1500);
            await LoadAlogsAsync();

            _isInitialized = true;
        }

        private async Task LoadAlogsAsync()
        {
            _cuvFilterCts?.Cancel();
            _cuvFilterCts = new CancellationTokenSource();

            var token = _cuvFilterCts.Token;

            try
            {
                // A newer call cancels this token, which makes the delay throw, so superseded
                // input never reaches the filter below.
                await Task.Delay(300, token);

                IsFilterBusy = true;

                // The search and every field are lower-cased, so matching is a case-insensitive
                // substring test. For example, "  Math " becomes "math" and matches the
                // description "Added MATH class". A blank search keeps all logs.
                string? search = SearchText?.Trim().ToLower();

                var uv = AppCache.ActivityLogs
                    .Where(b => string.IsNullOrWhiteSpace(search) ||
                                (b.PersonNames?.ToLower().Contains(search) ?? false) ||
                                (b.ModelName?.ToLower().Contains(search) ?? false) ||
                                (b.Description?.ToLower().Contains(search) ?? false)
                    )
                    .Select(a => new ActivityLogModel(a))
                    .ToList();

                ActivityLogs = new ObservableCollection<ActivityLogModel>(uv);
            }
            finally
            {
                // Also runs when the delay is cancelled, so the indicator is cleared either way.
                IsFilterBusy = false;
            }
        }
    }
}
