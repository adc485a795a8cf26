/*
 * The valid, invalid and locked states for a client.
 */
namespace Oblatix.ManicTime.Shared.Users;

public enum ClientValidStatus
{
    Valid,
    Invalid,
    Locked,
}
