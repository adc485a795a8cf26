// Stand-in for the licence-key validator library, which cannot be had here. It refuses every
// name and key, so no licence passes the check in this build.
namespace Infralution;

internal class LicenseKeyValidator
{
    public ProductLicense? Validate(string? licenseName, string? licenseKey) => null;
}
