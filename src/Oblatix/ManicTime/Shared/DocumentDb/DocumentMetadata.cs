namespace Oblatix.ManicTime.Shared.DocumentDb;

public record DocumentMetadata(string Key, DateTime UpdatedUtcTime);
