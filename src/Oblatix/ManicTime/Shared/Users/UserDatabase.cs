/*
 * Stores users as documents keyed by user id. Each query reads every user file and filters in
 * memory. Within one instance, saves are serialized, so two new users saved at the same time
 * cannot get the same id.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.Users;

public class UserDatabase(DocumentDatabase documentDatabase) : IUserDatabase
{
    private const string Collection = "users";
    private readonly SemaphoreSlim _saveLock = new(1, 1);

    public async Task<ServerUser[]> GetAsync(UserDatabaseQuery query, CancellationToken cancellationToken) =>
        (await documentDatabase.GetAllAsync<ServerUser>(Collection, cancellationToken).ConfigureAwait(false)).Where(query.Matches).ToArray();

    public async Task<ServerUser> SaveAsync(ServerUser user, CancellationToken cancellationToken)
    {
        await _saveLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (user.UserId == 0)
            {
                var users = await GetAsync(UserDatabaseQuery.All, cancellationToken).ConfigureAwait(false);
                // The next id is the highest stored id plus one, or 1 when no users exist. With
                // ids 3 and 7 stored, the new user gets 8.
                user = user with { UserId = users.Select(u => u.UserId).DefaultIfEmpty().Max() + 1 };
            }

            // A user with a nonzero id overwrites the document under that id, or creates it if it
            // is absent.
            await documentDatabase.SaveAsync(Collection, user.UserId.ToString(), user, cancellationToken).ConfigureAwait(false);
            return user;
        }
        finally
        {
            // Released in finally, so a failed save does not block later saves.
            _saveLock.Release();
        }
    }

    public Task DeleteAsync(int userId, CancellationToken cancellationToken) =>
        documentDatabase.DeleteAsync(Collection, userId.ToString(), cancellationToken);
}
