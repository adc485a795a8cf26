using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// The settings of one scope as they were read. A snapshot never changes; an updater changes its own copy.
/// </summary>
public class GlobalAppSettingsSnapshot(JObject root) : IGlobalAppSettingsSnapshot
{
    protected static readonly JsonSerializer Serializer = JsonSerializer.Create(DocumentDatabase.SerializerSettings);

    protected JObject Root { get; } = root;

    public T Get<T>(string path)
    {
        var token = Root.SelectToken(path);
        return token == null || token.Type == JTokenType.Null ? default : token.ToObject<T>(Serializer);
    }
}
