using Oblatix.ManicTime.Shared.Timelines;

namespace Oblatix.ManicTime.Shared.Tagging;

public class TagImportService(ITimelineService timelineService)
{
    /// <summary>
    /// Adds the source's tags to the target, keeping the target's.
    /// </summary>
    public Task ImportFromTimelineAsync(Timeline target, Timeline source, TagMode tagMode, CancellationToken cancellationToken) =>
        timelineService.SaveTimelineAsync(target with { Tags = target.Tags.Union(source.Tags).ToArray() }, cancellationToken);
}
