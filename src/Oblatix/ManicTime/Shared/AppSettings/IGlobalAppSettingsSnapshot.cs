namespace Oblatix.ManicTime.Shared.AppSettings;

public interface IGlobalAppSettingsSnapshot
{
    /// <summary>
    /// Reads the value at a dotted path, such as automaticCategoryAssignment.apiKey; default when
    /// it is not set.
    /// </summary>
    T Get<T>(string path);
}
