/*
 * Clears all tag combination lists by deleting every file in their collection folder.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.Tagging;

public class TagCombinationListDatabase(DocumentDatabase documentDatabase)
{
    public Task DeleteAllForTenantAsync(CancellationToken cancellationToken) =>
        documentDatabase.DeleteAllAsync("tagCombinationLists", cancellationToken);
}
