/*
 * Tests merging a user's tag timeline into the server tag timeline through
 * /ui-api/myTimelines/merge. WithTimelines gives owner 1 a Tags timeline and a ServerTags
 * timeline, and owner 2 a Tags timeline only. The tests check the merged tags, the deletion of the
 * source, and the cases that are refused.
 */
using System.Net;
using Oblatix.ManicTime.Shared.Timelines;

namespace Server.Tests;

public class TimelineMergeTests
{
    private static ServerFactory WithTimelines()
    {
        var factory = new ServerFactory();
        factory.Write("timelines", "tags", new Timeline("tags", 1, TimelineType.Tags, ["a", "b"]));
        factory.Write("timelines", "server", new Timeline("server", 1, TimelineType.ServerTags, ["b", "c"]));
        factory.Write("timelines", "orphan", new Timeline("orphan", 2, TimelineType.Tags, ["d"]));
        return factory;
    }

    private static Task<HttpResponseMessage> MergeAsync(ServerFactory factory, string user, string key) =>
        factory.ClientFor(user).PostAsync("/ui-api/myTimelines/merge?sourceTimelineKey=" + key, null);

    [Fact]
    public async Task Merge_AddsTheTagsToTheServerTagTimeline_AndDeletesTheSource()
    {
        using var factory = WithTimelines();
        (await MergeAsync(factory, ServerFactory.Admin, "tags")).EnsureSuccessStatusCode();
        // The union of a, b and b, c gives a, b, c, with b only once.
        Assert.Equal(["a", "b", "c"], factory.Read<Timeline>("timelines", "server")!.Tags.Order());
        // The source timeline's file is gone after the merge.
        Assert.Null(factory.Read<Timeline>("timelines", "tags"));
    }

    [Fact]
    public async Task Merge_IsRefused_ForUnknownKeys_TheServerTagTimeline_AndOwnersWithoutOne()
    {
        using var factory = WithTimelines();
        Assert.Equal(HttpStatusCode.NotFound, (await MergeAsync(factory, ServerFactory.Admin, "nope")).StatusCode);
        // The server tag timeline itself can't be a source.
        Assert.Equal(HttpStatusCode.BadRequest, (await MergeAsync(factory, ServerFactory.Admin, "server")).StatusCode);
        // Owner 2 has no ServerTags timeline to merge into, so the request is refused and the
        // source stays on disk.
        Assert.Equal(HttpStatusCode.BadRequest, (await MergeAsync(factory, ServerFactory.Admin, "orphan")).StatusCode);
        Assert.NotNull(factory.Read<Timeline>("timelines", "orphan"));
    }

    [Fact]
    public async Task Merge_WithoutEditTimelines_IsRefusedBeforeAnythingIsRead()
    {
        using var factory = WithTimelines();
        // Without EditTimelines, even an unknown key gets 403 rather than 404, so the permission
        // is checked before the lookup.
        Assert.Equal(HttpStatusCode.Forbidden, (await MergeAsync(factory, ServerFactory.Bob, "nope")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await MergeAsync(factory, ServerFactory.Bob, "tags")).StatusCode);
        Assert.NotNull(factory.Read<Timeline>("timelines", "tags"));
    }
}
