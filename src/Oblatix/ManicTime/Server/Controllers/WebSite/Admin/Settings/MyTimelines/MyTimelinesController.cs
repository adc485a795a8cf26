/*
 * An admin UI endpoint for any signed-in user. It hands a timeline key to the controller service,
 * which merges that timeline into the server-tag timeline.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.MyTimelines;

[Route("ui-api/myTimelines")]
[Authorize]
public class MyTimelinesController(MyTimelinesControllerService myTimelinesControllerService) : Controller
{
    [HttpPost("merge")]
    public Task Merge(string sourceTimelineKey, CancellationToken cancellationToken) =>
        myTimelinesControllerService.MergeTimelineIntoServerTagTimelineAsync(sourceTimelineKey, cancellationToken);
}
