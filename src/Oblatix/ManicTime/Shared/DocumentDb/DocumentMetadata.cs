namespace Oblatix.ManicTime.Shared.DocumentDb;

/// <summary>
/// UpdatedUtcTime is the document file's last write time.
/// </summary>
public record DocumentMetadata(DateTime UpdatedUtcTime);
