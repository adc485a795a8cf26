/*
 * Keeps settings as one JSON object for each scope in the settings collection, and keeps a cached
 * snapshot of the global scope for readers. A writer gets an updater through a one-permit
 * semaphore, so only one updater is open at a time across all scopes. ReleaseUpdater frees the
 * permit; until then, every later GetUpdaterAsync waits. A commit saves the whole object,
 * refreshes the snapshot when the scope is global, and then notifies subscribers.
 */
using System.Reactive.Subjects;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// One JSON object per settings scope, kept in the document database. Only one updater is open at
/// a time; subscribers are called after each commit.
/// </summary>
public class GlobalAppSettings
{
    private const string Collection = "settings";
    private readonly DocumentDatabase _documentDatabase;
    private readonly SemaphoreSlim _updaterLock = new(1, 1);
    private readonly Subject<IGlobalAppSettingsSnapshot> _committed = new();
    private GlobalAppSettingsSnapshot _snapshot;

    public GlobalAppSettings(DocumentDatabase documentDatabase)
    {
        _documentDatabase = documentDatabase;
        _snapshot = new GlobalAppSettingsSnapshot(Load(SettingsScope.Global));
    }

    public IGlobalAppSettingsSnapshot GetSnapshot() => _snapshot;

    public IDisposable Subscribe(Action<IGlobalAppSettingsSnapshot> onCommitted) => _committed.Subscribe(onCommitted);

    /// <summary>
    /// Without scopes the updater changes the global scope.
    /// </summary>
    public async Task<GlobalAppSettingsUpdater> GetUpdaterAsync(CancellationToken cancellationToken, SettingsScope[]? scopes = null)
    {
        // Only the last of several scopes is used; a null array falls back to the global scope.
        var scope = scopes?.LastOrDefault() ?? SettingsScope.Global;
        await _updaterLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        return new GlobalAppSettingsUpdater(this, scope, Load(scope));
    }

    public Task<GlobalAppSettingsUpdater> GetUpdaterForGlobalScopeAsync(CancellationToken cancellationToken = default) =>
        GetUpdaterAsync(cancellationToken);

    internal async Task CommitAsync(SettingsScope scope, JObject root, CancellationToken cancellationToken)
    {
        await _documentDatabase.SaveAsync(Collection, scope.Key, root, cancellationToken).ConfigureAwait(false);
        if (scope == SettingsScope.Global)
            _snapshot = new GlobalAppSettingsSnapshot(root);
        // Subscribers get the global snapshot even when a different scope was committed.
        _committed.OnNext(_snapshot);
    }

    internal void ReleaseUpdater() => _updaterLock.Release();

    /// <summary>
    /// Blocks on the async read; a missing document gives an empty object.
    /// </summary>
    private JObject Load(SettingsScope scope) =>
        _documentDatabase.GetAsync<JObject>(Collection, scope.Key, CancellationToken.None).GetAwaiter().GetResult() ?? new JObject();
}
