/*
 * A timeline document: its key, owner id, type and tags.
 */
namespace Oblatix.ManicTime.Shared.Timelines;

public record Timeline(string TimelineKey, int OwnerId, TimelineType Type, string[] Tags);
