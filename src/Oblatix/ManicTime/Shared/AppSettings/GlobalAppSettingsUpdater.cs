/*
 * Edits a private copy of one scope's settings JSON in place, by dotted path or by root key, and
 * hands a deep clone to the owning GlobalAppSettings on commit. Disposing releases the owner's
 * updater hold once.
 */
using Newtonsoft.Json.Linq;

namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// Changes a copy of one scope's settings; nothing is stored until CommitAsync. Holds the settings
/// lock until disposed.
/// </summary>
public class GlobalAppSettingsUpdater(GlobalAppSettings owner, SettingsScope scope, JObject root)
    : GlobalAppSettingsSnapshot(root), IDisposable
{
    /// <summary>
    /// Makes repeated Dispose calls release the owner only on the first call.
    /// </summary>
    private bool _disposed;

    public void Set(string path, object? value)
    {
        var parts = path.Split('.');
        var node = Root;
        // Walks every segment but the last. A missing or non-object node is replaced by a new
        // empty object, so Set("a.b.c", 1) on {} gives {"a":{"b":{"c":1}}}.
        foreach (var part in parts[..^1])
            node = node[part] as JObject ?? (JObject)(node[part] = new JObject());
        // A null value is stored as JSON null, which Get reads back as default.
        node[parts[^1]] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Serializer);
    }

    public IEnumerable<string> GetAllRootKeys() => Root.Properties().Select(p => p.Name).ToArray();

    public void Delete(string rootKey) => Root.Remove(rootKey);

    /// <summary>
    /// The clone stops later Set or Delete calls on this updater from changing the object already
    /// handed to the owner.
    /// </summary>
    public Task CommitAsync(CancellationToken cancellationToken = default) =>
        owner.CommitAsync(scope, (JObject)Root.DeepClone(), cancellationToken);

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            owner.ReleaseUpdater();
        }
    }
}
