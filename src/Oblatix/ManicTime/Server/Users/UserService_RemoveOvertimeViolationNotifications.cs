using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Timelines;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService
    {
        /// <summary>
        /// Deletes every overtime-violation timeline whose key holds the user id as a whole field
        /// followed by a tab.
        /// </summary>
        private async Task RemoveOvertimeViolationNotifications(int userId, CancellationToken cancellationToken)
        {
            var timelines = await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);

            // Matching is a substring test on the key, not a parse; the id must start the key or
            // follow a tab, so user 1 does not match 11 or 21.
            var violationTimelines = timelines.Where(t => t.Type == TimelineType.OvertimeViolationTimeline &&
                                                          ("\t" + t.TimelineKey).Contains("\t" + userId + "\t"));

            foreach(var timeline in violationTimelines)
            {
                await _timelineService.DeleteTimelineAsync(timeline.TimelineKey,
                        "DeleteUser",
                        null,
                        cancellationToken)
                    .ConfigureAwait(false);
            }
        }
    }
}
