/*
 * Request body for saving a license: LicenseType selects "license" or "trial", and the name and
 * key are used only for "license".
 */
using Oblatix.ManicTime.Shared;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.License;

public class LicensePostViewModel
{
    public string LicenseType { get; set; }
    public string LicenseName { get; set; }
    public string LicenseKey { get; set; }
}
