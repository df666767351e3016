/*
 * Checks that UpdateService, built on the configured update URL, offers the server's 1.0.0 release
 * only to a running version below it.
 */
using SchoolUI.Services;

namespace SchoolUI.Tests;

public class UpdateServiceTests
{
    [Fact]
    public async Task OnlyAReleaseAboveTheRunningVersionIsOffered()
    {
        await StandIn.SignInAsync();
        // Built as App.OnStartup builds it; the stand-in's latest release is 1.0.0.
        var service = new UpdateService(new HttpClient { BaseAddress = new Uri(Properties.Settings.Default._updateUrl) });

        var update = await service.GetNewerVersionAsync(new Version(0, 9, 5));
        Assert.Equal(("1.0.0", false), (update?.Version, update?.Mandatory));
        Assert.Null(await service.GetNewerVersionAsync(new Version(1, 0, 0, 0)));
        Assert.Null(await service.GetNewerVersionAsync(new Version(1, 2)));
    }
}
