using Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// Stores the scope, name and key as JSON under the license setting of the global scope.
/// </summary>
internal class LicenseWriter(GlobalAppSettings globalAppSettings)
{
    public async Task WriteLicenseAsync(ScopedName license, CancellationToken cancellationToken)
    {
        using var updater = await globalAppSettings.GetUpdaterForGlobalScopeAsync(cancellationToken).ConfigureAwait(false);
        updater.Set(LicenseReader.SettingName, license);
        await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
    }
}
