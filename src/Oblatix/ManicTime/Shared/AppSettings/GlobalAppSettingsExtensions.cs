namespace Oblatix.ManicTime.Shared.AppSettings;

public static class GlobalAppSettingsExtensions
{
    /// <summary>
    /// The built-in type unless authentication.type says Windows or OpenIdConnect.
    /// </summary>
    public static string AuthenticationType(this IGlobalAppSettingsSnapshot settings) =>
        settings.Get<string>("authentication.type") ?? "ManicTime";

    public static bool MultitenancyEnabled(this IGlobalAppSettingsSnapshot settings) =>
        settings.Get<bool?>("multitenancy.enabled") ?? false;

    /// <summary>
    /// The tracker settings file that the setup page offers; null when none is stored.
    /// </summary>
    public static DeploymentFileDto? GetDeploymentContent(this IGlobalAppSettingsSnapshot settings) =>
        settings.Get<DeploymentFileDto>("deployment");
}
