namespace Oblatix.ManicTime.Shared.DocumentDb;

/// <summary>
/// Selects the documents of a collection. All selects every document.
/// </summary>
public class DocumentQuery
{
    public static readonly DocumentQuery All = new();
}
