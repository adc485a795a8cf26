/*
 * Reads every annual-leave document and deletes one of them by numeric id.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Server.LeaveOfAbsence.AllowedLeaves;

public class AnnualLeaveDatabase(DocumentDatabase documentDatabase)
{
    private const string Collection = "annualLeaves";

    public Task<AnnualLeave[]> GetAllAsync(CancellationToken cancellationToken) => documentDatabase.GetAllAsync<AnnualLeave>(Collection, cancellationToken);

    /// <summary>
    /// The document key is the id's string form, so the id 42 deletes the document keyed "42".
    /// </summary>
    public Task DeleteAsync(int id, CancellationToken cancellationToken) => documentDatabase.DeleteAsync(Collection, id.ToString(), cancellationToken);
}
