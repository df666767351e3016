/*
 * Sets up the app at startup by initializing the SQLite provider and applying any pending Entity
 * Framework migrations to the local database. It then points an HTTP client at the configured
 * update address with a 30-second timeout and has UpdateService check for updates. Any failure in
 * these steps is shown in a message box instead of escaping the async void handler.
 */
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Services;
using System;
using System.Net.Http;
using System.Windows;

namespace SchoolUI
{
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                // The SQLite native provider is initialized before the context opens a connection,
                // so this call has to come before the migration.
                SQLitePCL.Batteries_V2.Init();
                using (var db = new SchoolLocalDbContext())
                {
                    await db.Database.MigrateAsync();
                }

                var httpClient = new HttpClient
                {
                    BaseAddress = new Uri(SchoolUI.Properties.Settings.Default._updateUrl),
                    Timeout = TimeSpan.FromSeconds(30)
                };

                var updateService = new UpdateService(httpClient);
                await updateService.CheckForUpdatesAsync();

            }
            catch (Exception ex)
            {
                MessageBox.Show($"Database initialization failed:\n{ex.Message}",
                    "Startup Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
