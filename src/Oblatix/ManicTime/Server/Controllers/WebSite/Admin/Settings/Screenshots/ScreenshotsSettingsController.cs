/*
 * Admin endpoints that read and save the global screenshot settings, each gated by the
 * EditScreenshotsSettings operation. Reads go through a fresh snapshot of the global settings.
 * Saves open an updater scoped to global settings and commit it. Under OpenIdConnect
 * authentication only the enabled flag is exposed, and saves are ignored.
 */
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Screenshots.Settings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Threading;
using System.Threading.Tasks;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.Screenshots;

[Route("ui-api/screenshotsSettings")]
[Authorize]
public class ScreenshotsSettingsController : Controller
{
    private readonly IAuthorizationTokenAccessor _authorizationTokenAccessor;
    private readonly IGlobalAppSettingsSnapshot _appSettingsSnapshot;
    private readonly GlobalAppSettings _globalAppSettings;

    public ScreenshotsSettingsController(IAuthorizationTokenAccessor authorizationTokenAccessor, IGlobalAppSettingsSnapshot appSettingsSnapshot, GlobalAppSettings globalAppSettings)
    {
        _authorizationTokenAccessor = authorizationTokenAccessor;
        _appSettingsSnapshot = appSettingsSnapshot;
        _globalAppSettings = globalAppSettings;
    }

    [HttpGet]
    [Route("")]
    public ScreenshotsSettingsViewModel GetScreenshotsSettings(CancellationToken cancellationToken)
    {
        var settings = _globalAppSettings.GetSnapshot();
        _authorizationTokenAccessor.Token.AssertAuthorized(Operation.EditScreenshotsSettings);
        var screenshotsSettings = settings.GetScreenshotsSettings();
        // With OpenIdConnect, KeepDays and Dir stay null in the response, so the client sees only
        // whether screenshots are on.
        if (settings.AuthenticationType() == "OpenIdConnect") return new ScreenshotsSettingsViewModel { Enabled = screenshotsSettings.Enabled };
        return new ScreenshotsSettingsViewModel
        {
            Enabled = screenshotsSettings.Enabled,
            KeepDays = screenshotsSettings.KeepDays,
            Dir = screenshotsSettings.Dir,
        };
    }

    [HttpPost]
    [Route("")]
    public async Task SaveScreenshotsSettings(bool screenshotsEnabled, string path, bool isPathDefault, int? daysLimitValue)
    {
        _authorizationTokenAccessor.Token.AssertAuthorized(Operation.EditScreenshotsSettings);
        // This reads the authentication type from the injected snapshot rather than a fresh
        // GetSnapshot; under OpenIdConnect the call returns without writing anything.
        if (_appSettingsSnapshot.AuthenticationType() == "OpenIdConnect") return;
        if (screenshotsEnabled)
        {
            using (var updater = await _globalAppSettings.GetUpdaterForGlobalScopeAsync())
            {
                // When isPathDefault is true the path is stored as null and any posted path is
                // discarded; daysLimitValue may be null.
                updater.SetScreenshotsSettings(new ScreenshotsSettings(true, isPathDefault ? null : path, null, daysLimitValue, true));
                await updater.CommitAsync();
            }
        }
        else
        {
            using (var updater = await _globalAppSettings.GetUpdaterForGlobalScopeAsync())
            {
                // Disabling changes only the enabled flag, so the stored directory and retention
                // stay in place for when screenshots are turned back on.
                updater.SetScreenshotsEnabled(screenshotsEnabled);
                await updater.CommitAsync();
            }
        }
    }
}
