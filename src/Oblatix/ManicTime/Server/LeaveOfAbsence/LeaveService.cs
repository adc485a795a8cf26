/*
 * Deletes every leave document that a user owns.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Server.LeaveOfAbsence;

public class LeaveService(DocumentDatabase documentDatabase)
{
    private const string Collection = "leaves";

    public async Task DeleteAllForUserAsync(int userId, CancellationToken cancellationToken)
    {
        // Loads the whole collection, then deletes the matches one by one; a failure midway leaves
        // the earlier matches already deleted.
        foreach (var leave in await documentDatabase.GetAllAsync<Leave>(Collection, cancellationToken).ConfigureAwait(false))
        {
            if (leave.UserId == userId)
                await documentDatabase.DeleteAsync(Collection, leave.Id, cancellationToken).ConfigureAwait(false);
        }
    }
}
