/*
 * Stores each document as its own JSON file inside a folder per collection, with camelCase
 * property names and enums written as strings. Reads, writes and deletes are synchronous file
 * calls returned as completed tasks. Only GetMetadataAsync checks its cancellation token. A
 * missing collection folder reads as empty, and a missing document reads as default. Listing order
 * comes from sorting file names, not from save order.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Oblatix.ManicTime.Shared.DocumentDb;

/// <summary>
/// Keeps one JSON file per document: folder/collection/key.json, with the key escaped for the file
/// name.
/// </summary>
public class DocumentDatabase(string folder)
{
    /// <summary>
    /// The settings snapshot's serializer uses these settings too, so settings values and stored
    /// documents share the same JSON shape.
    /// </summary>
    public static readonly JsonSerializerSettings SerializerSettings = new()
    {
        ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
        Converters = { new StringEnumConverter() },
        Formatting = Formatting.Indented,
    };

    /// <summary>
    /// Yields one entry per .json file, in sorted file-name order, and checks for cancellation
    /// before each one.
    /// </summary>
    public async IAsyncEnumerable<DocumentMetadata> GetMetadataAsync(string collection, DocumentQuery query, [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        foreach (var file in GetFiles(collection))
        {
            cancellationToken.ThrowIfCancellationRequested();
            yield return new DocumentMetadata(File.GetLastWriteTimeUtc(file));
        }

        await Task.CompletedTask;
    }

    public Task<T[]> GetAllAsync<T>(string collection, CancellationToken cancellationToken) =>
        Task.FromResult(GetFiles(collection).Select(Read<T>).ToArray());

    public Task<T?> GetAsync<T>(string collection, string key, CancellationToken cancellationToken)
    {
        var file = GetPath(collection, key);
        // A missing file gives default, which is null for reference types such as Timeline.
        return Task.FromResult(File.Exists(file) ? Read<T>(file) : default);
    }

    public Task SaveAsync<T>(string collection, string key, T document, CancellationToken cancellationToken)
    {
        var file = GetPath(collection, key);
        // Creates the collection folder on the first save into it.
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        // Written beside the file, then moved over it, so that a reader never sees half a document.
        var temporaryFile = file + "." + Guid.NewGuid().ToString("N") + ".tmp";
        File.WriteAllText(temporaryFile, JsonConvert.SerializeObject(document, SerializerSettings));
        // Passing true replaces an existing document with the same key.
        File.Move(temporaryFile, file, true);
        return Task.CompletedTask;
    }

    public Task DeleteAsync(string collection, string key, CancellationToken cancellationToken)
    {
        // If the document file does not exist, File.Delete does not throw, so deleting an absent
        // key does nothing.
        File.Delete(GetPath(collection, key));
        return Task.CompletedTask;
    }

    public Task DeleteAllAsync(string collection, CancellationToken cancellationToken)
    {
        foreach (var file in GetFiles(collection))
            File.Delete(file);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Escaping keeps keys inside the collection folder: the key a/b becomes the file a%2Fb.json.
    /// </summary>
    private string GetPath(string collection, string key) => Path.Combine(folder, collection, Uri.EscapeDataString(key) + ".json");

    private IEnumerable<string> GetFiles(string collection)
    {
        var directory = Path.Combine(folder, collection);
        // The default string comparer sorts by characters, so 10.json comes before 2.json.
        return Directory.Exists(directory) ? Directory.GetFiles(directory, "*.json").Order() : [];
    }

    private static T Read<T>(string file) => JsonConvert.DeserializeObject<T>(File.ReadAllText(file), SerializerSettings)!;
}
