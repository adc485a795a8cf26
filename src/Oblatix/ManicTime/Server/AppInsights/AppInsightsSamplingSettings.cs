using Microsoft.ApplicationInsights.DataContracts;

namespace Oblatix.ManicTime.Server.AppInsights;

/// <summary>
/// Bound from options. Every property may be null, and a null Percentage turns sampling off
/// entirely.
/// </summary>
public class AppInsightsSamplingSettings
{
    /// <summary>
    /// The percentage to use. null = disabled.
    /// </summary>
    public double? Percentage { get; set; }

    /// <summary>
    /// Any telemetry types to exclude from sampling.
    /// </summary>
    public string[] ExcludedTypes { get; set; }

    /// <summary>
    /// Any logger category prefixes to be logged as 100%.
    /// </summary>
    public string[] ExcludedCategories { get; set; }

    /// <summary>
    /// The min severity level to always be logged as 100%.
    /// </summary>
    public SeverityLevel? ExcludedMinSeverityLevel { get; set; }
}
