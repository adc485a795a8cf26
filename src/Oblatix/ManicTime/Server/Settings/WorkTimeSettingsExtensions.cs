/*
 * Reads and writes the per-user custom work times under one setting of an open updater. A missing
 * setting reads as a new empty list.
 */
using Oblatix.ManicTime.Shared.AppSettings;

namespace Oblatix.ManicTime.Server.Settings;

public static class WorkTimeSettingsExtensions
{
    private const string SettingName = "workTime.customWorkTime";

    public static List<CustomWorkTime> GetWorkTimeCustomWorkTime(this GlobalAppSettingsUpdater updater) =>
        updater.Get<List<CustomWorkTime>>(SettingName) ?? [];

    public static void SetWorkTimeCustomWorkTime(this GlobalAppSettingsUpdater updater, List<CustomWorkTime> customWorkTime) =>
        updater.Set(SettingName, customWorkTime);
}
