/*
 * Deletes each timeline a user owns, one at a time, passing the DeleteUser argument each time, and
 * only then runs the overtime-violation step.
 */
namespace Oblatix.ManicTime.Server.Users;

public partial class UserService
{
    /// <summary>
    /// Deletes the timelines that the user owns, then its overtime-violation timelines.
    /// </summary>
    private async Task DeleteUserTimelinesAsync(int userId, CancellationToken cancellationToken)
    {
        var timelines = await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);
        // Filters the list read once at the start, so a timeline added after that read is missed.
        foreach (var timeline in timelines.Where(t => t.OwnerId == userId))
            await _timelineService.DeleteTimelineAsync(timeline.TimelineKey, "DeleteUser", null, cancellationToken).ConfigureAwait(false);

        await RemoveOvertimeViolationNotifications(userId, cancellationToken).ConfigureAwait(false);
    }
}
