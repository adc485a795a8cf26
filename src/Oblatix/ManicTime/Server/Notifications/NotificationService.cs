/*
 * Deletes every notification that belongs to a user. It scans the whole collection and deletes the
 * matches one at a time, so an error midway leaves the earlier deletions done.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Server.Notifications;

public class NotificationService(DocumentDatabase documentDatabase)
{
    private const string Collection = "notifications";

    public async Task DeleteAllForUser(int userId, CancellationToken cancellationToken)
    {
        foreach (var notification in await documentDatabase.GetAllAsync<Notification>(Collection, cancellationToken).ConfigureAwait(false))
        {
            if (notification.UserId == userId)
                await documentDatabase.DeleteAsync(Collection, notification.Id, cancellationToken).ConfigureAwait(false);
        }
    }
}
