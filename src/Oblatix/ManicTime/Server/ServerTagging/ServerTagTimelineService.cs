/*
 * Finds an owner's ServerTags timeline by loading all timelines. When there are several, the first
 * in the service's order is returned.
 */
using Oblatix.ManicTime.Shared.Timelines;

namespace Oblatix.ManicTime.Server.ServerTagging;

public class ServerTagTimelineService(ITimelineService timelineService)
{
    /// <summary>
    /// The owner's ServerTags timeline, or null.
    /// </summary>
    public async Task<Timeline?> GetServerTagTimelineAsync(int ownerId, CancellationToken cancellationToken) =>
        (await timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false))
        .FirstOrDefault(t => t.Type == TimelineType.ServerTags && t.OwnerId == ownerId);
}
