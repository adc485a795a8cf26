/*
 * Removes one user's entries from the emailReports setting, which is held as a list of raw JSON
 * objects, inside an updater that the caller opened and must commit.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.TimeProviders;

namespace Oblatix.ManicTime.Server.AppSettings;

public static class EmailReportSettingsExtensions
{
    private const string SettingName = "emailReports";

    /// <summary>
    /// Drops the user's e-mail report entries and logs how many there were.
    /// </summary>
    public static void CollectUserEmailReportGarbage(this GlobalAppSettingsUpdater updater, int userId, ILogger logger, ITimeProvider timeProvider)
    {
        var entries = updater.Get<List<JObject>>(SettingName) ?? [];
        // An entry whose userId is missing or different stays; the list is written back only when
        // at least one entry went.
        var removed = entries.RemoveAll(e => (int?)e["userId"] == userId);
        if (removed > 0)
            updater.Set(SettingName, entries);
        // Logs even when nothing was removed, with a count of zero.
        logger.LogInformation("{Time}: removed {Count} e-mail report entries of user {UserId}", timeProvider.DateTimeNow(), removed, userId);
    }
}
