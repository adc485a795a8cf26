using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Screenshots.Settings;

namespace Oblatix.ManicTime.Server.Screenshots;

/// <summary>
/// Screenshots lie in one folder per user, under the screenshots setting's Dir or, without it,
/// under dataFolder/screenshots.
/// </summary>
public class ScreenshotsDiagnosticsService(GlobalAppSettings globalAppSettings, string dataFolder)
{
    public Task DeleteScreenshotsForUserAsync(string userId, CancellationToken cancellationToken)
    {
        var folder = globalAppSettings.GetSnapshot().GetScreenshotsSettings().Dir ?? Path.Combine(dataFolder, "screenshots");
        var userFolder = Path.Combine(folder, userId);
        if (Directory.Exists(userFolder))
            Directory.Delete(userFolder, true);
        return Task.CompletedTask;
    }
}
