using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users;

/// <summary>
/// What the current user may do to another user under one authentication type and licence
/// headroom.
/// </summary>
public class UserAllowedOperationsBuilder(string authenticationType, int currentUserId, bool userCountBelowLicenseLimit)
{
    public IEnumerable<ServerUserOperation> Build(ServerUser user)
    {
        // Nothing may be done to a deleted user or to oneself.
        if (user.Deleted || user.UserId == currentUserId)
            yield break;
        if (!user.Archived)
            yield return ServerUserOperation.Archive;
        else if (userCountBelowLicenseLimit)
            yield return ServerUserOperation.Activate;
        yield return ServerUserOperation.Delete;
        if (authenticationType == "ManicTime")
            yield return ServerUserOperation.ResetPassword;
    }
}
