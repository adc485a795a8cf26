/*
 * The actions one user may take on another user's account.
 */
namespace Oblatix.ManicTime.Server.Users;

public enum ServerUserOperation
{
    Delete,
    Archive,
    Activate,
    ResetPassword,
}
