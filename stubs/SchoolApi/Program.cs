// Stands in for the school server: dotnet run --project stubs/SchoolApi -- --urls http://127.0.0.1:5080
var at = Array.IndexOf(args, "--urls");
var app = await SchoolApi.SchoolServer.StartAsync(at >= 0 && at + 1 < args.Length ? args[at + 1] : "http://127.0.0.1:5080");
Console.WriteLine($"School server stand-in on {string.Join(", ", app.Urls)} (user admin / admin-pass-1)");
await app.WaitForShutdownAsync();
