/*
 * Clears the whole leaveTypes collection in one call, whatever its documents hold.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Server.LeaveOfAbsence;

public class LeaveTypeDatabase(DocumentDatabase documentDatabase)
{
    public Task DeleteAllForTenantAsync(CancellationToken cancellationToken) => documentDatabase.DeleteAllAsync("leaveTypes", cancellationToken);
}
