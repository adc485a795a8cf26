namespace Oblatix.ManicTime.Shared.Users;

public interface IUserDatabase
{
    Task<ServerUser[]> GetAsync(UserDatabaseQuery query, CancellationToken cancellationToken);

    /// <summary>
    /// Returns the saved user; a new user (UserId 0) gets the next free id.
    /// </summary>
    Task<ServerUser> SaveAsync(ServerUser user, CancellationToken cancellationToken);

    Task DeleteAsync(int userId, CancellationToken cancellationToken);
}
