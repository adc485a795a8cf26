/*
 * Serves the admin license settings endpoints under ui-api/license: reading the stored license,
 * checking a name and key, and saving either a license or the trial choice. Every action needs an
 * authenticated user and also checks the EditSettings operation on the current token. Get and
 * Check return null or an empty result when that check fails, while Post calls AssertAuthorized
 * instead. The reader, writer and data provider are resolved from the service provider at
 * construction, and GetRequiredService throws if any of them is not registered.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Server.Setup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.License;

[Route("ui-api/license")]
public class LicenseController: Controller
{
    private readonly LicenseDataProvider _licenseDataProvider;
    private readonly LicenseReader _licenseReader;
    private readonly LicenseWriter _licenseWriter;
    private readonly IAuthorizationTokenAccessor _authorizationTokenAccessor;

    public LicenseController(
        IServiceProvider serviceProvider,
        IAuthorizationTokenAccessor authorizationTokenAccessor)
    {	
        _licenseDataProvider = serviceProvider.GetRequiredService<LicenseDataProvider>();
        _licenseReader = serviceProvider.GetRequiredService<LicenseReader>();
        _licenseWriter = serviceProvider.GetRequiredService<LicenseWriter>();
        _authorizationTokenAccessor = authorizationTokenAccessor;
    }

    [Authorize]
    [HttpGet]
    public LicenseViewModel Get()
    {
        // Without EditSettings, or with no stored license, control falls through to the null
        // return, so the client gets an empty response rather than an error.
        if  (_authorizationTokenAccessor.Token.IsAuthorized(Operation.EditSettings))
        {
            var license = _licenseReader.ReadLicense();
            if (license != null)
            {
                // A default Scope on the stored LicenseType is shown as a trial, and only the
                // trial data's maximum count is returned.
                if (license.LicenseType.Scope == default)
                {
                    return new LicenseViewModel {LicenseType = "trial", Quantity = license.TrialLicenseData.MaxCount};
                }
                else
                {
                    // For a full license, the name and key come from the First and Second parts of
                    // LicenseType, and the effective date, count and title come from the license
                    // data. The date becomes a DateTime at midnight.
                    return new LicenseViewModel
                    {
                        LicenseType = "license",
                        LicenseName = license.LicenseType.First,
                        LicenseKey = license.LicenseType.Second,
                        FreeUpgradeExpirationDate = license.TrialLicenseData.EffectiveDate?.ToDateTime(TimeOnly.MinValue),
                        Quantity = license.TrialLicenseData.MaxCount,
                        LicenseKeyHash = license.TrialLicenseData.Title,
                    };
                }
            }
        }

        return null;
    }

    [Authorize]
    [HttpGet("check")]
    public LicenseCheckResult Check(string licenseName, string licenseKey)
    {
        if  (_authorizationTokenAccessor.Token.IsAuthorized(Operation.EditSettings))
        {
            try
            {
                // Name and key are trimmed so surrounding whitespace from a pasted key does not
                // affect the check; null inputs stay null.
                var license = _licenseDataProvider.CheckLicense(licenseName?.Trim(), licenseKey?.Trim());
                if (license == null)
                    return LicenseCheckResult.InvalidLicenseKey;
                if (license.IsActive)
                    return LicenseCheckResult.Expired;
                // On success there is no error message, and the effective date is sent as midnight
                // of that day along with the max count.
                return new LicenseCheckResult(null, 
                    license.EffectiveDate?.ToDateTime(TimeOnly.MinValue),
                    license.MaxCount);
            }
            catch (Infralution.SHA1EncryptionNotSupportedException)
            {
                // This library exception is mapped to its own result code, so it does not surface
                // as a server error.
                return LicenseCheckResult.SHA1NotSupported;
            }}

        // Reached only when the caller lacks EditSettings.
        return LicenseCheckResult.Null;
    }

    [Authorize]
    [HttpPost]
    public async Task Post([FromBody] LicensePostViewModel viewModel, CancellationToken cancellationToken)
    {
        _authorizationTokenAccessor.Token.AssertAuthorized(Operation.EditSettings);
        ScopedName licenseType;
        // Only "license" and "trial" are accepted; any other value returns without writing
        // anything and without an error.
        switch (viewModel.LicenseType)
        {
            case "license":
                // Unlike Check, the name and key are stored as sent, without trimming.
                licenseType = ScopedName.Create(viewModel.LicenseName, viewModel.LicenseKey);
                break;
            case "trial":
                // Trial is stored as an empty ScopedName, which Get reads back as the trial case
                // when its Scope is default.
                licenseType = ScopedName.Empty;
                break;
            default:
                return;
        }

        await _licenseWriter.WriteLicenseAsync(licenseType, cancellationToken).ConfigureAwait(false);
    }
}
