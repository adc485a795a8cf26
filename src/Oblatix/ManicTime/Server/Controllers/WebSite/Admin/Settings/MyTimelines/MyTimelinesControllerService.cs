/*
 * Merges a user's timeline into the same owner's server tag timeline, then deletes the source.
 * After an EditTimelines check, it loads the source, finds the owner's server tag timeline and
 * rejects merging that timeline into itself. Tags are imported under an update lock on the target,
 * then the source is deleted under a separate lock on itself, so the two locks are never held
 * together.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Server.ServerTagging;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Tagging;
using Oblatix.ManicTime.Shared.Timelines;
using Oblatix.ManicTime.Shared.Timelines.Locking;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.MyTimelines;

public class MyTimelinesControllerService
{
    private readonly ITimelineService _timelineService;
    private readonly ServerTagTimelineService _serverTagTimelineService;
    private readonly TagImportService _tagImportService;
    private readonly TimelineLockService _timelineLockService;
    private readonly IAuthorizationTokenAccessor _authorizationTokenAccessor;

    public MyTimelinesControllerService(
        ITimelineService timelineService,
        ServerTagTimelineService serverTagTimelineService,
        TagImportService tagImportService,
        TimelineLockService timelineLockService,
        IAuthorizationTokenAccessor authorizationTokenAccessor)
    {
        _timelineService = timelineService;
        _serverTagTimelineService = serverTagTimelineService;
        _tagImportService = tagImportService;
        _timelineLockService = timelineLockService;
        _authorizationTokenAccessor = authorizationTokenAccessor;
    }

    public async Task MergeTimelineIntoServerTagTimelineAsync(string sourceTimelineKey, CancellationToken cancellationToken)
    {
        _authorizationTokenAccessor.Token.AssertAuthorized(Operation.EditTimelines);

        var sourceTimeline =
            await _timelineService.GetTimelineAsync(sourceTimelineKey, CancellationToken.None).ConfigureAwait(false);
        if (sourceTimeline == null)
            throw new NotFoundException("Timeline " + sourceTimelineKey + " not found!");

        // The target is found through the source's owner, so merged tags stay with the same user.
        var serverTagTimeline = await _serverTagTimelineService.GetServerTagTimelineAsync(sourceTimeline.OwnerId, cancellationToken).ConfigureAwait(false);
        if (serverTagTimeline == null)
            throw new OperationValidationException($"Server tag timeline for user {sourceTimeline.OwnerId} not found!");

        // Without this check, the import would read and write one timeline, and the delete step
        // would then remove the very timeline that received the tags.
        if (serverTagTimeline.TimelineKey == sourceTimeline.TimelineKey)
            throw new OperationValidationException("Cannot merge same timeline!");

        // Each lock waits up to 10 seconds; only the target is locked while tags are imported.
        using (await _timelineLockService
                   .LockTimelineForUpdateAsync(serverTagTimeline.TimelineKey, TimeSpan.FromSeconds(10), cancellationToken)
                   .ConfigureAwait(false))
        {
            await _tagImportService
                .ImportFromTimelineAsync(serverTagTimeline, sourceTimeline, TagMode.KeepBoth, cancellationToken)
                .ConfigureAwait(false);
        }

        // Deletion runs only after the import has completed, so if the import throws, the source
        // timeline is kept.
        using (await _timelineLockService
                   .LockTimelineForUpdateAsync(sourceTimeline.TimelineKey, TimeSpan.FromSeconds(10), cancellationToken)
                   .ConfigureAwait(false))
        {
            // The text is passed as the deletion reason for the merged source.
            await _timelineService.DeleteTimelineAsync(
                sourceTimeline.TimelineKey,
                "Merged into server tag timeline",
                null,
                cancellationToken).ConfigureAwait(false);
        }
    }
}
