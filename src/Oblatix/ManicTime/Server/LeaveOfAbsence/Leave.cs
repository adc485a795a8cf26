/*
 * A leave entry with a string id, owned by one user.
 */
namespace Oblatix.ManicTime.Server.LeaveOfAbsence;

public record Leave(string Id, int UserId);
