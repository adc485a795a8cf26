using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Timelines;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService
    {
        /// <summary>
        /// Deletes every overtime-violation timeline whose key contains the user id followed by a
        /// tab.
        /// </summary>
        private async Task RemoveOvertimeViolationNotifications(int userId, CancellationToken cancellationToken)
        {
            var timelines = await _timelineService.GetTimelinesAsync(cancellationToken).ConfigureAwait(false);

            // Matching is a substring test on the key, not a parse; any id followed by a tab
            // anywhere in the key matches.
            var violationTimelines = timelines.Where(t => t.Type == TimelineType.OvertimeViolationTimeline &&
                                                          t.TimelineKey.Contains(userId + "\t"));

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
