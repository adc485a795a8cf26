using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Oblatix.ManicTime.Server.Settings;

/// <summary>
/// One user's custom work time. Values other than OwnerId are kept as they are.
/// </summary>
public class CustomWorkTime
{
    public int OwnerId { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken>? OtherValues { get; set; }
}
