/*
 * Reads, saves and deletes timelines by key. A delete carries a reason and the deleting user's id,
 * which may be null.
 */
namespace Oblatix.ManicTime.Shared.Timelines;

public interface ITimelineService
{
    Task<Timeline?> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken);

    Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken);

    Task SaveTimelineAsync(Timeline timeline, CancellationToken cancellationToken);

    Task DeleteTimelineAsync(string timelineKey, string reason, int? deletedByUserId, CancellationToken cancellationToken);
}
