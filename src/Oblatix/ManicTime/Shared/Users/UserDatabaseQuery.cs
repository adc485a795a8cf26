/*
 * A null criterion matches any user, and every criterion that is set must match. An empty id array
 * matches no user, and type and key are compared exactly, including case.
 */
namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// All matches every user; each With narrows the query.
/// </summary>
public record UserDatabaseQuery(int[]? UserIds, string? UserType, string? UserKey)
{
    public static readonly UserDatabaseQuery All = new(null, null, null);

    /// <summary>
    /// Replaces any earlier id list rather than intersecting with it.
    /// </summary>
    public UserDatabaseQuery WithUserIds(params int[] userIds) => this with { UserIds = userIds };

    public UserDatabaseQuery WithUserTypeAndKey(string userType, string userKey) => this with { UserType = userType, UserKey = userKey };

    public bool Matches(ServerUser user) =>
        (UserIds == null || UserIds.Contains(user.UserId))
        && (UserType == null || user.UserType == UserType)
        && (UserKey == null || user.UserKey == UserKey);
}
