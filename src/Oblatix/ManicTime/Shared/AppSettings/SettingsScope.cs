namespace Oblatix.ManicTime.Shared.AppSettings;

/// <summary>
/// A settings scope is kept as one JSON object, under the key Type-Id, or Type alone without an Id.
/// </summary>
public record SettingsScope(string Type, string Id)
{
    public static readonly SettingsScope Global = new("Global", "");

    public string Key => Id == "" ? Type : Type + "-" + Id;
}
