/*
 * Keeps timelines as documents in the timelines collection, keyed by timeline key. Saving a
 * timeline whose key already exists replaces it, a missing key reads as null, and listing returns
 * them in file-name order.
 */
using Microsoft.Extensions.Logging;
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.Timelines;

public class TimelineService(DocumentDatabase documentDatabase, ILogger<TimelineService> logger) : ITimelineService
{
    private const string Collection = "timelines";

    public Task<Timeline?> GetTimelineAsync(string timelineKey, CancellationToken cancellationToken) =>
        documentDatabase.GetAsync<Timeline>(Collection, timelineKey, cancellationToken);

    public Task<Timeline[]> GetTimelinesAsync(CancellationToken cancellationToken) =>
        documentDatabase.GetAllAsync<Timeline>(Collection, cancellationToken);

    public Task SaveTimelineAsync(Timeline timeline, CancellationToken cancellationToken) =>
        documentDatabase.SaveAsync(Collection, timeline.TimelineKey, timeline, cancellationToken);

    public async Task DeleteTimelineAsync(string timelineKey, string reason, int? deletedByUserId, CancellationToken cancellationToken)
    {
        await documentDatabase.DeleteAsync(Collection, timelineKey, cancellationToken).ConfigureAwait(false);
        // Logged only after the delete returns, so a delete that throws leaves no entry. The user
        // id may be null.
        logger.LogInformation("Timeline {TimelineKey} deleted by {UserId}: {Reason}", timelineKey, deletedByUserId, reason);
    }
}
