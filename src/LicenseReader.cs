using Oblatix.ManicTime.Server.Licensing;
using Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// Reads the licence that LicenseWriter stored and checks it on every call.
/// </summary>
internal class LicenseReader(GlobalAppSettings globalAppSettings, LicenseDataProvider licenseDataProvider)
{
    public const string SettingName = "license";

    /// <summary>
    /// The number of named users that a trial allows.
    /// </summary>
    public const int TrialUserCount = 10;

    /// <summary>
    /// Null when nothing is stored. A licence that the check refuses reads as expired or invalid,
    /// with the hash of its key as Title.
    /// </summary>
    public LicenseRecord? ReadLicense()
    {
        var license = globalAppSettings.GetSnapshot().Get<ScopedName>(SettingName);
        if (license == null)
            return null;
        if (license.Scope == ScopeKind.All)
            return new LicenseRecord(license, new DateRangeFilter(false, null, TrialUserCount, null));
        var data = licenseDataProvider.CheckLicense(license.First, license.Second)
            ?? new DateRangeFilter(true, null, null, LicenseKeyHashGenerator.GenerateHash(license.Second ?? ""));
        return new LicenseRecord(license, data);
    }
}
