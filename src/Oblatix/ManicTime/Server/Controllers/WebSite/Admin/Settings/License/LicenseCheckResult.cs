/*
 * Immutable result of checking a license name and key. A null ErrorMessage means success and may
 * come with a free upgrade expiration date and a quantity, while the shared static instances carry
 * fixed error codes.
 */
using System;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.License;

public class LicenseCheckResult
{
    public string ErrorMessage { get; }
    public DateTime? FreeUpgradeExpirationDate { get; }
    public int? Quantity { get; }

    public LicenseCheckResult(string errorMessage, DateTime? freeUpgradeExpirationDate, int? quantity)
    {
        ErrorMessage = errorMessage;
        FreeUpgradeExpirationDate = freeUpgradeExpirationDate;
        Quantity = quantity;
    }

    /// <summary>
    /// Null has no error and no data; the controller returns it when the caller lacks EditSettings.
    /// </summary>
    public static LicenseCheckResult Null = new(null, null, null);
    public static LicenseCheckResult InvalidLicenseKey = new("Invalid", null, null);
    public static LicenseCheckResult Expired = new("Expired", null, null);
    public static LicenseCheckResult SHA1NotSupported = new("SHA1NotSupported", null, null);
}
