using Infralution;
using Oblatix.ManicTime.Server.Licensing;

/// <summary>
/// Asks the licence-key validator and turns the licence it accepts into a DateRangeFilter; null
/// when it refuses the name and key.
/// </summary>
internal class LicenseDataProvider(LicenseKeyValidator licenseKeyValidator)
{
    public DateRangeFilter? CheckLicense(string? licenseName, string? licenseKey)
    {
        var license = licenseKeyValidator.Validate(licenseName, licenseKey);
        return license == null ? null : new DateRangeFilter(false, null, license.Quantity, LicenseKeyHashGenerator.GenerateHash(license.LicenseKey));
    }
}
