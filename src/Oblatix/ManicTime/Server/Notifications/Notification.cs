/*
 * A notification document with a string id, for one user.
 */
namespace Oblatix.ManicTime.Server.Notifications;

public record Notification(string Id, int UserId);
