/*
 * Marks category assignments from a fixed, preloaded list for deletion, and deletes their
 * documents only when committed. The set uses record equality, so marking the same assignment
 * twice deletes it once. Dispose discards the pending deletions.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.ProductivityAndCategories;

/// <summary>
/// Collects deletions of category assignments; nothing is deleted until CommitAsync.
/// </summary>
public class AssignmentUpdater(DocumentDatabase documentDatabase, CategoryAssignment[] assignments) : IDisposable
{
    internal const string Collection = "categoryAssignments";
    private readonly HashSet<CategoryAssignment> _deleted = [];

    public void DeleteAll() => _deleted.UnionWith(assignments);

    public void DeleteRange(Func<CategoryAssignment, bool> predicate) => _deleted.UnionWith(assignments.Where(predicate));

    public async Task CommitAsync(CancellationToken cancellationToken)
    {
        foreach (var assignment in _deleted)
            await documentDatabase.DeleteAsync(Collection, assignment.Id, cancellationToken).ConfigureAwait(false);
        // Runs only after every delete succeeds; if a delete throws, all marked entries stay
        // pending.
        _deleted.Clear();
    }

    public void Dispose() => _deleted.Clear();
}
