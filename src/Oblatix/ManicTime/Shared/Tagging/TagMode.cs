namespace Oblatix.ManicTime.Shared.Tagging;

public enum TagMode
{
    /// <summary>
    /// The target keeps its own tags beside the imported ones.
    /// </summary>
    KeepBoth,
}
