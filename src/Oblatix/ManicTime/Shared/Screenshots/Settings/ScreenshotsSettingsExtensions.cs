/*
 * Reads and writes the screenshots settings object stored under one root key.
 */
using Oblatix.ManicTime.Shared.AppSettings;

namespace Oblatix.ManicTime.Shared.Screenshots.Settings;

public static class ScreenshotsSettingsExtensions
{
    private const string SettingName = "screenshots";

    /// <summary>
    /// A missing or null value gives: disabled, no folder, no size or age limit, and no
    /// auto-delete.
    /// </summary>
    public static ScreenshotsSettings GetScreenshotsSettings(this IGlobalAppSettingsSnapshot settings) =>
        settings.Get<ScreenshotsSettings>(SettingName) ?? new ScreenshotsSettings(false, null, null, null, false);

    /// <summary>
    /// Replaces the whole object, so every field is written, including nulls.
    /// </summary>
    public static void SetScreenshotsSettings(this GlobalAppSettingsUpdater updater, ScreenshotsSettings screenshotsSettings) =>
        updater.Set(SettingName, screenshotsSettings);

    /// <summary>
    /// Changes only the enabled flag.
    /// </summary>
    public static void SetScreenshotsEnabled(this GlobalAppSettingsUpdater updater, bool enabled) =>
        updater.SetScreenshotsSettings(updater.GetScreenshotsSettings() with { Enabled = enabled });
}
