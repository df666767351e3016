/*
 * Filters the cached school applications into a bindable list and runs the review, archive,
 * unarchive and delete actions against a remote API. InitializeAsync rebuilds the cache and then
 * calls LoadApplicationsAsync, which filters AppCache.SchoolApplications by archive flag, status
 * and search text and replaces Applicationers. Changes to the filter properties reload the list
 * only while _isInitialized is true. Each mutating command clears that flag while it works. It
 * sends a payload through an API helper, writes the returned JSON to the local database and calls
 * InitializeAsync, whose guard then lets the reload through. Overlapping loads are cut short
 * through a shared cancellation token source.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SchoolUI.Data.Entities;
using SchoolUI.Models;
using SchoolUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SchoolUI.PageModels
{
    public partial class ApplicationPageModel : ObservableObject
    {
        /// <summary>
        /// Each load replaces this collection with a new one and never edits it in place, so any
        /// item reference taken earlier belongs to the old list.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<ApplicationerModel>? applicationers;

        [ObservableProperty]
        bool isFormVisible;

        [ObservableProperty]
        bool isBusy;

        [ObservableProperty]
        bool isFilterBusy;

        [ObservableProperty]
        bool includeArchived;

        /// <summary>
        /// "Select" is the first entry and the default. The filter treats it as "no status filter".
        /// Other entries are compared lowercased, so "Under Review" matches a stored "under
        /// review".
        /// </summary>
        public ObservableCollection<string> ApplicationerOptions { get; } = new ObservableCollection<string>
        {
            "Select",
            "Pending",
            "Under Review",
            "Accepted",
            "Rejected",
            "Cancelled"
        };

        [ObservableProperty]
        string selectedAppStatus = "Select";

        [ObservableProperty]
        bool isVisible = true;

        [ObservableProperty]
        bool isScreenBusy = true;

        [ObservableProperty]
        string message;

        [ObservableProperty]
        string searchText;

        /// <summary>
        /// Guards the reload hooks and InitializeAsync's early return. Refresh and the mutating
        /// commands clear it so that the next InitializeAsync call reloads the list.
        /// </summary>
        bool _isInitialized = false;

        [ObservableProperty]
        bool isRefreshVisible = true;

        [ObservableProperty]
        bool isRefreshBusy;

        [ObservableProperty]
        ApplicationerModel? selectedDetail;

        [ObservableProperty]
        bool isDetailsVisible;

        [ObservableProperty]
        string bcolor = "LightGray";

        CancellationTokenSource? _applicationsFilterCts;

        /// <summary>
        /// Token source of the most recent load; each new load cancels it before creating its own.
        /// </summary>
        CancellationTokenSource? _applicationsCts;

        partial void OnSelectedAppStatusChanged(string value)
		{
			// The returned task is not awaited; LoadApplicationsAsync catches its own errors and
			// cancellations.
			if (_isInitialized)
				LoadApplicationsAsync();
		}

		partial void OnIncludeArchivedChanged(bool value)
		{
			if (_isInitialized)
				LoadApplicationsAsync();
		}

		partial void OnSearchTextChanged(string value)
		{
			if (_isInitialized)
				LoadApplicationsAsync();
		}
		[RelayCommand]
        public async Task Refresh()
        {
			IsRefreshVisible = false;
			IsRefreshBusy = true;

			// Both flags are cleared so that the cache is rebuilt and InitializeAsync gets past
			// its guard instead of returning early.
			_isInitialized = false;
			AppCache.IsInitialized = false;
			await CacheInitializer.InitializeAsync();
			await InitializeAsync();
            IsRefreshVisible = true;
			IsRefreshBusy = false;
        }

		public async Task InitializeAsync()
		{
			// The cache is rebuilt on every call, even when the guard below then returns without
			// reloading the list.
			AppCache.IsInitialized = false;
			await CacheInitializer.InitializeAsync();

			// Every caller, including each successful mutation, waits this fixed 1500 ms.
			await Task.Delay(1500);

			if (_isInitialized)
				return;

			_isInitialized = true;

			await LoadApplicationsAsync();
		}

		private async Task LoadApplicationsAsync()
		{
			// Cancelling the previous load while it sits in the 120 ms delay makes that load throw
			// OperationCanceledException, which is swallowed. With keystrokes 50 ms apart, only
			// the last one survives the delay and filters.
			_applicationsCts?.Cancel();
			_applicationsCts = new CancellationTokenSource();
			var token = _applicationsCts.Token;

			try
			{
				await Task.Delay(120, token);

				IsScreenBusy = false;
				IsFilterBusy = true;

				var data = AppCache.SchoolApplications;

				// After this check the filtering runs synchronously to completion, so a later
				// cancel no longer stops it.
				token.ThrowIfCancellationRequested();

				// Both values are null when their property is null. Null passes the status and
				// search tests below, as an empty string would.
				var query = SearchText?.Trim()
						.ToLower();
				var status = SelectedAppStatus?.Trim()
						.ToLower();

				// Three tests are ANDed. A null IsArchived counts as not archived. A null Status
				// never matches a chosen status. The search is a case-insensitive substring of
				// either name, so SearchText " Ann " becomes "ann" and matches "Joanna".
				var result = data
						.Where(a =>
							(IncludeArchived || a.IsArchived?.ToLower() != "yes") &&
							(string.IsNullOrEmpty(status) ||
							 status == "select" ||
							 a.Status?.ToLower() == status) &&
							(string.IsNullOrWhiteSpace(query) ||
							 (a.ApplicantName?.ToLower().Contains(query) ?? false)
							|| (a.GuardianName?.ToLower().Contains(query) ?? false)
						))
					.Select(a => new ApplicationerModel(a))
					.ToList();

				Applicationers = new ObservableCollection<ApplicationerModel>(result);

				// Restores the idle state; the catch below does the same after showing the error.
				IsScreenBusy = true;
				IsFilterBusy = false;
			}
			catch (OperationCanceledException) { }
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Load Error");

				IsScreenBusy = true;
				IsFilterBusy = false;
			}
		}

		[RelayCommand]
		private void DocumentsDisplayOne(ApplicationerModel cls)
		{
			// If the URL is null or blank, the viewer is hidden and nothing is selected.
			string doc = cls.PassPhotoURL;

			if (string.IsNullOrWhiteSpace(doc))
			{
				MessageBox.Show("The document was not provided by the applicant.");
				IsDocumentFormVisible = false;
				return;
			}

			// The three display commands differ only in which URL they read and the label they
			// set.
			SelectedDocument = doc;
			SelectedDocumentName = "Passport Photo";
			IsDocumentFormVisible = true;
		}

		[RelayCommand]
		private void DocumentsDisplayTwo(ApplicationerModel cls)
		{
			string doc = cls.BCertURL;

			if (string.IsNullOrWhiteSpace(doc))
			{
				MessageBox.Show("The document was not provided by the applicant.");
				IsDocumentFormVisible = false;
				return;
			}

			SelectedDocument = doc;
			SelectedDocumentName = "Birth Certificate";
			IsDocumentFormVisible = true;
		}

		[RelayCommand]
		private void DocumentsDisplayThree(ApplicationerModel cls)
		{
			string doc = cls.LastReportCardURL;

			if (string.IsNullOrWhiteSpace(doc))
			{
				MessageBox.Show("The document was not provided by the applicant.");
				IsDocumentFormVisible = false;
				return;
			}

			SelectedDocument = doc;
			SelectedDocumentName = "Report Card";
			IsDocumentFormVisible = true;
		}

		// Close document viewer only
		[RelayCommand]
        private void CloseDocument()
        {
            IsDocumentFormVisible = false;
        }

        [RelayCommand]
        private void ToggleHeight(ApplicationerModel cls)
        {
            // Any value other than "auto", including null, becomes "auto".
            cls.Height = (cls.Height == "auto") ? "46" : "auto";
        }

		[ObservableProperty]
		bool isDocumentFormVisible;

		[ObservableProperty]
		string selectedDocument;

		[ObservableProperty]
		string selectedDocumentName;

		[RelayCommand]
        private void ToggleDetails(ApplicationerModel appli)
        {
            // Does nothing until a list has been loaded.
            if (Applicationers == null) return;

            SelectedDetail = appli;

			// The detail panel edits these Edit* copies, and UpdateData sends them. Opening
			// details again resets them from the saved values.
			appli.EditNotes = appli.RvNotes;
            appli.EditStatus = appli.Status;
			appli.EditInterviewDate = appli.InterviewDate;
            IsDetailsVisible = true;
        }

        [RelayCommand]
        private void CloseDetails()
        {
            IsDetailsVisible = false;
            SelectedDetail = null;
        }

        private ApplicationerModel? GetClsById(int appId)
        {
            if (Applicationers == null) return null;
            // Returns null when no loaded item has this Id.
            return Applicationers.FirstOrDefault(b => b.Id == appId);
        }

		/// <summary>
		/// Passed as the last argument to every API helper call below.
		/// </summary>
		public string _module = "Admission Applications Module";

		// ================= UPDATE DATA =================
		[RelayCommand]
		public async Task UpdateData(ApplicationerModel ap)
		{
			try
			{
				ap.IsVisible = false;
				ap.IsBusy = true;
				// Suppresses filter reloads during the operation and lets InitializeAsync reload
				// after the sync.
				_isInitialized = false;

				// An accepted application needs an interview date. This return is inside the try,
				// so the finally below restores the same state again.
				if (ap.EditStatus == "Accepted" && string.IsNullOrWhiteSpace(ap.EditInterviewDate))
				{
					MessageBox.Show("Interview Date is Rewquired on Approving application.", "Validation Error",
						MessageBoxButton.OK, MessageBoxImage.Warning);
					ap.IsBusy = false;
					ap.IsVisible = true;
					return;
				}

				var apiKey = await UserDataHelper.GetApiKeyAsync();
				var schoolId = await UserDataHelper.GetSchoolIdAsync();

				int appId = ap.Id;

				// The finally block still restores the item's state and the flag after this
				// return.
				if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
				{
					MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// Only the edited fields are sent. The record itself is identified by appId,
				// passed separately.
				var payload = new { SchoolId = schoolId.Value, Status = ap.EditStatus, ReviewNotes = ap.EditNotes, InterviewDate = ap.EditInterviewDate };

				var result = await ApiDataUpdateHelper.UpdateAndSyncAsync(payload, "applications", apiKey, schoolId.Value, appId, _module);

				// Success without DataJson falls into the error branch and shows the helper's
				// message.
				if (result.Success && result.DataJson != null)
				{
					// The returned record is written locally before InitializeAsync rebuilds the
					// cache and the list.
					await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolApplication>(result.DataJson);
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
				ap.IsBusy = false;
				ap.IsVisible = true;
				_isInitialized = true;
				// A successful reload fills the list with new ApplicationerModel instances, so ap
				// is stale. The fresh item with the same Id is found and its details are reopened,
				// resetting its Edit* fields. If no reload happened, the lookup returns ap itself
				// and nothing is reopened.
				var aap = GetClsById(ap.Id);
				if (aap != null && !ReferenceEquals(aap, ap))
					ToggleDetails(aap);
			}
		}

		// ================= ARCHIVE DATA =================
		[RelayCommand]
		public async Task ArchiveData(ApplicationerModel ap)
		{
			try
			{
				ap.IsVisible = false;
				ap.IsBusy = true;
				_isInitialized = false;

				var apiKey = await UserDataHelper.GetApiKeyAsync();
				var schoolId = await UserDataHelper.GetSchoolIdAsync();

				int appId = ap.Id;

				if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
				{
					MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// The payload carries only the table name; the record is chosen by appId.
				var payload = new { tablename = "Application" };

				// Same flow as UpdateData but with a fixed payload, and the details panel is not
				// reopened afterwards.
				var result = await ApiDataArchiveHelper.ArchiveAndSyncAsync(payload, "archive-data", "applications", apiKey, schoolId.Value, appId, _module);

				if (result.Success && result.DataJson != null)
				{
					await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolApplication>(result.DataJson);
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
				ap.IsBusy = false;
				ap.IsVisible = true;
				_isInitialized = true;
			}
		}

		// ================= UNARCHIVE DATA =================
		[RelayCommand]
		public async Task UnarchiveData(ApplicationerModel ap)
		{
			try
			{
				ap.IsVisible = false;
				ap.IsBusy = true;
				_isInitialized = false;

				var apiKey = await UserDataHelper.GetApiKeyAsync();
				var schoolId = await UserDataHelper.GetSchoolIdAsync();

				int appId = ap.Id;

				if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
				{
					MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				var payload = new { tablename = "Application" };

				// Mirrors ArchiveData, using the recovery helper with "recover-data".
				var result = await ApiDataRecoveryHelper.UnarchiveAndSyncAsync(payload, "recover-data", "applications", apiKey, schoolId.Value, appId, _module);

				if (result.Success && result.DataJson != null)
				{
					await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolApplication>(result.DataJson);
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
				ap.IsBusy = false;
				ap.IsVisible = true;
				_isInitialized = true;
			}
		}

		// ================= DELETE DATA =================
		[RelayCommand]
		public async Task DeleteData(ApplicationerModel ap)
		{
			try
			{
				ap.IsVisible = false;
				ap.IsBusy = true;
				_isInitialized = false;
				// The confirmation appears after the item is already marked busy. Answering No
				// returns through the finally, which restores it.
				var result = MessageBox.Show(
					"This action will permanently delete the record and any records connected to it so as to safeguard the integrity of the database.\n\nIt's safer to archive the record if it's linked to other data you may still need.\n\nAre you sure you want to permanently delete this record?",
					"Warning!",
					MessageBoxButton.YesNo,
					MessageBoxImage.Warning);

				if (result != MessageBoxResult.Yes)
					return;

				var apiKey = await UserDataHelper.GetApiKeyAsync();
				var schoolId = await UserDataHelper.GetSchoolIdAsync();

				int appId = ap.Id;

				if (string.IsNullOrWhiteSpace(apiKey) || schoolId.GetValueOrDefault() <= 0)
				{
					MessageBox.Show("API key or School ID is missing.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				var payload = new { tablename = "Application" };

				var apiResult = await ApiDataDeletionHelper.DeleteAndSyncAsync(payload, "delete-data", "applications", apiKey, schoolId.Value, appId, _module);

				if (apiResult.Success && apiResult.DataJson != null)
				{
					// On success the returned JSON goes through the same local sync and reload as
					// the other commands.
					await LocalDbSyncHelper.SyncToLocalDbAsync<SchoolApplication>(apiResult.DataJson);
					await InitializeAsync();

					MessageBox.Show(apiResult.Message, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				else
				{
					MessageBox.Show(apiResult.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("An unexpected error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				ap.IsBusy = false;
				ap.IsVisible = true;
				_isInitialized = true;
			}
		}

	}
}
