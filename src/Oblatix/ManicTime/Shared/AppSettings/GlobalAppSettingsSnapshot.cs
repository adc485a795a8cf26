using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// The settings of one scope as they were read; it is never changed after it is made.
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
