using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// The tracker settings file. Values that this class does not name are kept as they are.
/// </summary>
public class DeploymentFileDto
{
    public DeploymentServerDto? Server { get; set; }
    public string? _override { get; set; }
    public string? _comment { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken>? OtherValues { get; set; }
}

public class DeploymentServerDto
{
    public string? Url { get; set; }
    public string? Password { get; set; }
}
