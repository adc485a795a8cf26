namespace Oblatix.ManicTime.Shared.Screenshots.Settings;

/// <summary>
/// A null Dir means the default folder; a null KeepDays keeps screenshots without a limit.
/// </summary>
public record ScreenshotsSettings(bool Enabled, string? Dir, int? MaxSizeMegabytes, int? KeepDays, bool AutoDelete);
