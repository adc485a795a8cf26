/*
 * Loads every stored assignment once and passes it to a new updater; that updater's deletions act
 * only on this list.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.ProductivityAndCategories;

public class AssignmentUpdaterFactory(DocumentDatabase documentDatabase)
{
    public async Task<AssignmentUpdater> CreateAsync(CancellationToken cancellationToken) =>
        new(documentDatabase, await documentDatabase.GetAllAsync<CategoryAssignment>(AssignmentUpdater.Collection, cancellationToken).ConfigureAwait(false));
}
