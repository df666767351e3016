/*
 * Refreshes the local school database from the web API by downloading every table, replacing each
 * local table with its download, and then rebuilding the in-memory cache and permissions.
 * RefreshDatabaseAsync is the entry point. BackgroundDataSync fetches the URLs from GetEndpoints
 * concurrently, keeps each body with its key, and then passes each body to
 * ProcessEndpointDataAsync one at a time. That method maps the key to a DbSet, and SaveTableAsync
 * does the delete and insert. Progress runs from 0 to 50 during downloads and from 50 to 100
 * during saves.
 */
using Microsoft.EntityFrameworkCore;
using SchoolUI.Data;
using SchoolUI.Data.Entities;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Windows;

namespace SchoolUI.Utilities
{
    public static class RefreshFilesData
    {
        /// <summary>
        /// This is recomputed on every access, so a changed _baseUrl setting takes effect the next
        /// time GetEndpoints builds the URLs.
        /// </summary>
        private static string BaseUrl => $"{Properties.Settings.Default._baseUrl}/api";
        /// <summary>
        /// One client is shared by every sync, and its default Authorization header is overwritten
        /// at the start of each run.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        /// <summary>
        /// Case-insensitive matching lets JSON property names that differ only in casing bind to
        /// the entity properties.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// Each report carries a percentage and a label for the table or step the sync has just
        /// reached.
        /// </summary>
        public class SyncProgress
        {
            /// <summary>
            /// The value ranges from 0 to 100, and the final report is always 100.
            /// </summary>
            public int Percentage { get; set; }
            public string CurrentTable { get; set; } = "";
        }

        /// <summary>
        /// This public entry point just awaits the whole sync. Exceptions from the key lookups or
        /// the cache and permission setup reach the caller, while failures in individual downloads
        /// and saves do not.
        /// </summary>
        public static async Task RefreshDatabaseAsync(IProgress<SyncProgress>? progress = null)
        {
            await BackgroundDataSync(progress);
        }

        private static async Task BackgroundDataSync(IProgress<SyncProgress>? progress = null)
        {
            progress?.Report(new SyncProgress { Percentage = 0, CurrentTable = "Initializing Sync Process..." });

            // Prepare Security Headers
            string apiKey = await UserDataHelper.GetApiKeyAsync();
            // A null id is interpolated as an empty string, which produces URLs such as
            // "/api/athletes//".
            int? schoolId = await UserDataHelper.GetSchoolIdAsync();
            // Every request in this run uses the scheme "Api-Key" with the stored key as its
            // parameter.
            Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Api-Key", apiKey);

            // The endpoint count is taken once, so both progress halves share the same
            // denominator.
            var endpoints = GetEndpoints(schoolId);
            int total = endpoints.Count;
            int completed = 0;

            // Step 1: Fetch all data concurrently (at most 5 requests at a time)
            using var semaphore = new SemaphoreSlim(5);
            // The query is lazy. Task.WhenAll enumerates it, which starts every lambda, and the
            // semaphore then lets only five requests run at once while the rest wait.
            var fetchTasks = endpoints.Select(async endpoint =>
            {
                // Waiting here, outside the try, means the finally block only releases a slot that
                // was actually taken.
                await semaphore.WaitAsync();
                // A non-success status or any exception ends with a null body for this key instead
                // of failing the whole sync.
                try
                {
                    var response = await Client.GetAsync(endpoint.Value);
                    if (response.IsSuccessStatusCode)
                    {
                        string json = await response.Content.ReadAsStringAsync();
                        // The finally block still runs before this value is returned, so
                        // successful downloads are counted as well.
                        return (endpoint.Key, json);
                    }
                }
                catch { }
                finally
                {
                    // The slot is released before progress is reported, so a slow progress handler
                    // does not hold back the next request.
                    semaphore.Release();
                    // Update progress from 0% to 50% while downloading
                    int currentPct = (int)Math.Round((double)Interlocked.Increment(ref completed) / total * 50);
                    // Failed downloads are reported as "Downloaded" too, because this runs in the
                    // finally block.
                    progress?.Report(new SyncProgress { Percentage = currentPct, CurrentTable = $"Downloaded data for {endpoint.Key}" });
                }
                // This is reached only when the status code was not successful or an exception was
                // swallowed.
                return (endpoint.Key, (string?)null);
            });

            // The results array keeps the order of the endpoint enumeration, not the order of
            // completion, so saves run in the GetEndpoints order.
            var results = await Task.WhenAll(fetchTasks);

            // Step 2: Save results into DB sequentially in a background task
            await Task.Run(async () =>
            {
                // This counter is separate from the download counter so that the second half of
                // the progress starts again from 50.
                int saveCompleted = 0;
                foreach (var result in results)
                {
                    // Empty or failed bodies are counted without a report, so the next report
                    // jumps ahead to include them. The local table for a skipped key is left
                    // untouched.
                    if (string.IsNullOrEmpty(result.Item2)) { saveCompleted++; continue; }

                    // One save runs at a time, and each opens its own context inside
                    // SaveTableAsync.
                    try
                    {
                        // Unknown keys fall through the switch and do nothing.
                        await ProcessEndpointDataAsync(result.Item1, result.Item2);
                    }
                    catch (Exception ex)
                    {
                        // Ignore failures of a single table and continue with the rest
                        _ = ex.InnerException;
                    }

                    // A failed save is still counted, so the percentage keeps moving toward 100.
                    saveCompleted++;
                    // Update progress from 50% to 100% while saving
                    int currentPct = 50 + (int)Math.Round((double)saveCompleted / total * 50);
                    // Like the download reports, this says "Saved" even when the table's save
                    // threw.
                    progress?.Report(new SyncProgress { Percentage = currentPct, CurrentTable = $"Saved local data records for {result.Item1}" });
                }
            });

            // Finalize and restore active sessions
            AppCache.IsInitialized = false;
            // The initialized flag is cleared just before this call, and the cache is rebuilt only
            // after every table has been written.
            await CacheInitializer.InitializeAsync();
            // Permissions are set up again after the cache, and the window below applies them
            // afterwards.
            await PermissionManager.InitializeAsync();

            // Nothing happens here if the main window is not a MainWindow.
            var mainWindow = Application.Current.MainWindow as MainWindow;
            mainWindow?.ApplyPermissions();

            // This report is sent even when some downloads or saves failed.
            progress?.Report(new SyncProgress { Percentage = 100, CurrentTable = "Sync Process Finished Successfully!" });
        }

        /// <summary>
        /// Each case picks a DbSet from the context, which fixes the entity type T used to
        /// deserialize the body. The keys must match those in GetEndpoints exactly, or that table
        /// is skipped silently.
        /// </summary>
        private static async Task ProcessEndpointDataAsync(string key, string json)
        {
            switch (key)
            {
                case "mods": await SaveTableAsync(ctx => ctx.Modules, json); break;
                case "prms": await SaveTableAsync(ctx => ctx.Permits, json); break;
                case "activitylogs": await SaveTableAsync(ctx => ctx.ActivityLogs, json); break;
                case "athletes": await SaveTableAsync(ctx => ctx.Athletes, json); break;
                case "athletesports": await SaveTableAsync(ctx => ctx.AthleteSports, json); break;
                case "studentattendance": await SaveTableAsync(ctx => ctx.Attendances, json); break;
                case "books": await SaveTableAsync(ctx => ctx.Books, json); break;
                case "borrowedbooks": await SaveTableAsync(ctx => ctx.BorrowedBooks, json); break;
                case "classes": await SaveTableAsync(ctx => ctx.Classes, json); break;
                case "streams": await SaveTableAsync(ctx => ctx.Streams, json); break;
                case "classrooms": await SaveTableAsync(ctx => ctx.Classrooms, json); break;
                case "classroomtype": await SaveTableAsync(ctx => ctx.ClassroomTypes, json); break;
                case "classschedules": await SaveTableAsync(ctx => ctx.ClassSchedules, json); break;
                case "clubs": await SaveTableAsync(ctx => ctx.Clubs, json); break;
                case "clubmemberships": await SaveTableAsync(ctx => ctx.ClubMemberships, json); break;
                case "complaints": await SaveTableAsync(ctx => ctx.Complaints, json); break;
                case "courseunits": await SaveTableAsync(ctx => ctx.CourseUnits, json); break;
                case "curriculums": await SaveTableAsync(ctx => ctx.Curriculums, json); break;
                case "departments": await SaveTableAsync(ctx => ctx.Departments, json); break;
                case "employees": await SaveTableAsync(ctx => ctx.Employees, json); break;
                case "employeepasswords": await SaveTableAsync(ctx => ctx.EmployeePasswords, json); break;
                case "employeepositions": await SaveTableAsync(ctx => ctx.EmployeePositions, json); break;
                case "employeestations": await SaveTableAsync(ctx => ctx.EmployeeStations, json); break;
                case "events": await SaveTableAsync(ctx => ctx.Events, json); break;
                case "exams": await SaveTableAsync(ctx => ctx.Exams, json); break;
                case "examtypes": await SaveTableAsync(ctx => ctx.ExamTypes, json); break;
                case "schoolpasses": await SaveTableAsync(ctx => ctx.SchoolPasses, json); break;
                case "expenses": await SaveTableAsync(ctx => ctx.Expenses, json); break;
                case "graduates": await SaveTableAsync(ctx => ctx.Graduates, json); break;
                case "guardians": await SaveTableAsync(ctx => ctx.Guardians, json); break;
                case "guardiantypes": await SaveTableAsync(ctx => ctx.GuardianTypes, json); break;
                case "healthcare": await SaveTableAsync(ctx => ctx.Healthcares, json); break;
                case "parents": await SaveTableAsync(ctx => ctx.Parents, json); break;
                case "payrolls": await SaveTableAsync(ctx => ctx.Payrolls, json); break;
                case "performance": await SaveTableAsync(ctx => ctx.Performances, json); break;
                case "periods": await SaveTableAsync(ctx => ctx.Periods, json); break;
                case "practicesessions": await SaveTableAsync(ctx => ctx.PracticeSessions, json); break;
                case "pricingplans": await SaveTableAsync(ctx => ctx.PricingPlans, json); break;
                case "scheduledgames": await SaveTableAsync(ctx => ctx.ScheduleGames, json); break;
                case "scholarships": await SaveTableAsync(ctx => ctx.Scholarships, json); break;
                case "scholarshipapplications": await SaveTableAsync(ctx => ctx.ScholarshipApplications, json); break;
                case "schooldata": await SaveTableAsync(ctx => ctx.School, json); break;
                case "schoolapplications": await SaveTableAsync(ctx => ctx.SchoolApplications, json); break;
                case "schoolbudget": await SaveTableAsync(ctx => ctx.SchoolBudgets, json); break;
                case "schoolscholarships": await SaveTableAsync(ctx => ctx.SchoolScholarships, json); break;
                case "schoolsubscriptionplan": await SaveTableAsync(ctx => ctx.SchoolSubscriptionPlans, json); break;
                case "academicyear": await SaveTableAsync(ctx => ctx.SchoolYears, json); break;
                case "academicterm": await SaveTableAsync(ctx => ctx.SchoolTerms, json); break;
                case "sport": await SaveTableAsync(ctx => ctx.Sports, json); break;
                case "students": await SaveTableAsync(ctx => ctx.Students, json); break;
                case "studentclass": await SaveTableAsync(ctx => ctx.StudentClasses, json); break;
                case "studentexams": await SaveTableAsync(ctx => ctx.StudentExams, json); break;
                case "unitmarks": await SaveTableAsync(ctx => ctx.UnitMarks, json); break;
                case "studenttransports": await SaveTableAsync(ctx => ctx.StudentTransportations, json); break;
                case "studenttuition": await SaveTableAsync(ctx => ctx.StudentTuitions, json); break;
                case "studentyearlevel": await SaveTableAsync(ctx => ctx.StudentYearLevels, json); break;
                case "subjects": await SaveTableAsync(ctx => ctx.Subjects, json); break;
                case "subjectdepartments": await SaveTableAsync(ctx => ctx.SubjectDepartments, json); break;
                case "schooltransportation": await SaveTableAsync(ctx => ctx.Transportations, json); break;
                case "schooltuitions": await SaveTableAsync(ctx => ctx.Tuitions, json); break;
                case "employeeattendance": await SaveTableAsync(ctx => ctx.WorkPresences, json); break;
                case "yearlevels": await SaveTableAsync(ctx => ctx.YearLevels, json); break;
            }
        }

        /// <summary>
        /// The selector is applied to a fresh context, so callers never share a context.
        /// </summary>
        private static async Task SaveTableAsync<T>(Func<SchoolLocalDbContext, DbSet<T>> dbSetSelector, string json) where T : class
        {
            // A JSON null deserializes to null. Other malformed JSON throws, which the caller
            // catches for that table only.
            var data = JsonSerializer.Deserialize<List<T>>(json, JsonOptions);
            // An empty list returns before the database is touched, so the existing local rows
            // stay in place rather than being cleared.
            if (data == null || data.Count == 0) return;

            using var db = new SchoolLocalDbContext();
            // This context is never read from, so tracking for queries is turned off. The rows
            // added below are still tracked as Added.
            db.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
            // AddRangeAsync marks each entity Added explicitly, so SaveChangesAsync inserts them
            // even without automatic change detection.
            db.ChangeTracker.AutoDetectChangesEnabled = false;

            var table = dbSetSelector(db);

            // Clear the table in a single statement, then insert the downloaded rows
            await using var transaction = await db.Database.BeginTransactionAsync();
            // The bulk delete runs as SQL straight away inside the transaction and does not wait
            // for SaveChangesAsync.
            await table.ExecuteDeleteAsync();
            await table.AddRangeAsync(data);
            // If this insert throws, the transaction is disposed without a commit, so the delete
            // is rolled back and the old rows remain.
            await db.SaveChangesAsync();
            await transaction.CommitAsync();
        }

        /// <summary>
        /// Each key must have a matching case in ProcessEndpointDataAsync. Entries without
        /// {schoolId} request data that is not filtered by school, and the entry order sets the
        /// order in which tables are saved.
        /// </summary>
        private static Dictionary<string, string> GetEndpoints(int? schoolId) => new()
        {
            { "activitylogs", $"{BaseUrl}/activitylogs/{schoolId}/" },
            { "athletes", $"{BaseUrl}/athletes/{schoolId}/" },
            { "athletesports", $"{BaseUrl}/athletesports/{schoolId}/" },
            { "studentattendance", $"{BaseUrl}/student-attendance/{schoolId}/" },
            { "books", $"{BaseUrl}/books/{schoolId}/" },
            { "borrowedbooks", $"{BaseUrl}/borrowed-books/{schoolId}/" },
            { "classes", $"{BaseUrl}/classes/{schoolId}/" },
            { "streams", $"{BaseUrl}/streams/{schoolId}/" },
            { "classrooms", $"{BaseUrl}/classrooms/{schoolId}/" },
            { "classroomtype", $"{BaseUrl}/classroom-types/" },
            { "classschedules", $"{BaseUrl}/classschedules/{schoolId}/" },
            { "clubs", $"{BaseUrl}/clubs/{schoolId}/" },
            { "clubmemberships", $"{BaseUrl}/clubmemberships/{schoolId}/" },
            { "complaints", $"{BaseUrl}/complaints/{schoolId}/" },
            { "courseunits", $"{BaseUrl}/courseunits/{schoolId}/" },
            { "curriculums", $"{BaseUrl}/curriculums/" },
            { "departments", $"{BaseUrl}/departments/" },
            { "employees", $"{BaseUrl}/employees/{schoolId}/" },
            { "employeepasswords", $"{BaseUrl}/epds/{schoolId}/" },
            { "employeepositions", $"{BaseUrl}/employee-positions/" },
            { "employeestations", $"{BaseUrl}/employee-stations/{schoolId}/" },
            { "events", $"{BaseUrl}/events/{schoolId}/" },
            { "exams", $"{BaseUrl}/exams/{schoolId}/" },
            { "examtypes", $"{BaseUrl}/exam-types/" },
            { "schoolpasses", $"{BaseUrl}/exits/{schoolId}/" },
            { "expenses", $"{BaseUrl}/school-expenses/{schoolId}/" },
            { "graduates", $"{BaseUrl}/graduates/{schoolId}/" },
            { "guardians", $"{BaseUrl}/student-guardian/{schoolId}/" },
            { "guardiantypes", $"{BaseUrl}/guardian-types/" },
            { "healthcare", $"{BaseUrl}/healthcares/{schoolId}/" },
            { "parents", $"{BaseUrl}/school-parents/{schoolId}/" },
            { "payrolls", $"{BaseUrl}/school-payrolls/{schoolId}/" },
            { "performance", $"{BaseUrl}/performances/{schoolId}/" },
            { "periods", $"{BaseUrl}/periods/{schoolId}/" },
            { "practicesessions", $"{BaseUrl}/practices/{schoolId}/" },
            { "pricingplans", $"{BaseUrl}/pricing/" },
            { "scheduledgames", $"{BaseUrl}/schedulegames/{schoolId}/" },
            { "scholarships", $"{BaseUrl}/scholarships/{schoolId}/" },
            { "scholarshipapplications", $"{BaseUrl}/scholarshipapps/{schoolId}/" },
            { "schooldata", $"{BaseUrl}/school/{schoolId}/" },
            { "schoolapplications", $"{BaseUrl}/applications/{schoolId}/" },
            { "schoolbudget", $"{BaseUrl}/school-budgets/{schoolId}/" },
            { "schoolscholarships", $"{BaseUrl}/iships/{schoolId}/" },
            { "schoolsubscriptionplan", $"{BaseUrl}/plan/{schoolId}/" },
            { "academicyear", $"{BaseUrl}/school-years/{schoolId}/" },
            { "academicterm", $"{BaseUrl}/school-terms/{schoolId}/" },
            { "sport", $"{BaseUrl}/sports/{schoolId}/" },
            { "students", $"{BaseUrl}/students/{schoolId}/" },
            { "studentclass", $"{BaseUrl}/student-classes/{schoolId}/" },
            { "studentexams", $"{BaseUrl}/student-exams/{schoolId}/" },
            { "unitmarks", $"{BaseUrl}/unitmarks/{schoolId}/" },
            { "studenttransports", $"{BaseUrl}/student-transportation/{schoolId}/" },
            { "studenttuition", $"{BaseUrl}/student-tuition/{schoolId}/" },
            { "studentyearlevel", $"{BaseUrl}/student-year-level/{schoolId}/" },
            { "subjects", $"{BaseUrl}/subjects/{schoolId}/" },
            { "subjectdepartments", $"{BaseUrl}/subject-departments/" },
            { "schooltransportation", $"{BaseUrl}/transportations/{schoolId}/" },
            { "schooltuitions", $"{BaseUrl}/tuitions/{schoolId}/" },
            { "employeeattendance", $"{BaseUrl}/employee-attendance/{schoolId}/" },
            { "yearlevels", $"{BaseUrl}/year-levels/" },
            { "mods", $"{BaseUrl}/modules/" },
            { "prms", $"{BaseUrl}/perms/{schoolId}/" },
        };
    }
}
