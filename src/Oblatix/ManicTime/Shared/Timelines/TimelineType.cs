/*
 * The kinds of timeline a Timeline record can have.
 */
namespace Oblatix.ManicTime.Shared.Timelines;

public enum TimelineType
{
    Tags,
    ServerTags,
    OvertimeViolationTimeline,
}
