/*
 * Reads the multitenancy flag through GetSnapshot on every access; it defaults to false.
 */
using Oblatix.ManicTime.Shared.AppSettings;

namespace Oblatix.ManicTime.Shared.Multitenancy;

public class MultitenancySettings(GlobalAppSettings globalAppSettings)
{
    public bool Enabled => globalAppSettings.GetSnapshot().MultitenancyEnabled();
}
