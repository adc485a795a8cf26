/*
 * The operations that server roles grant and that tokens check.
 */
namespace Oblatix.ManicTime.Server.Security;

public enum Operation
{
    EditSettings,
    EditTimelines,
    EditScreenshotsSettings,
    CreateSetup,
}
