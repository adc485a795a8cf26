/*
 * Forces an item's sampling percentage to 100 when it supports sampling and either is a trace at
 * or above the configured severity or has a CategoryName property that starts with a configured
 * prefix. Every item, changed or not, then goes to the next processor.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Oblatix.ManicTime.Server.AppInsights;

public class ExtendedSamplingTelemetryProcessor : ITelemetryProcessor
{
    private readonly ITelemetryProcessor _next;
    private readonly string[] _excludedCategories;
    private readonly SeverityLevel? _excludedMinSeverityLevel;

    public ExtendedSamplingTelemetryProcessor(ITelemetryProcessor next, string[] excludedCategories, SeverityLevel? excludedMinSeverityLevel)
    {
        // The next processor is required, but the categories and minimum severity may be null,
        // which turns that check off.
        _next = next ?? throw new ArgumentNullException(nameof(next));
        _excludedCategories = excludedCategories;
        _excludedMinSeverityLevel = excludedMinSeverityLevel;
    }

    public void Process(ITelemetry telemetry)
    {
        if (telemetry is ISupportSampling supportSampling)
        {
            if (IsExcludedSeverityLevel(telemetry) || IsExcludedCategory(telemetry))
            {
                supportSampling.SamplingPercentage = 100;
            }
        }

        _next.Process(telemetry);
    }

    private bool IsExcludedSeverityLevel(ITelemetry telemetry)
    {
        if (_excludedMinSeverityLevel != null)
        {
            if (telemetry is TraceTelemetry trace)
            {
                // The enums are compared by order: with a minimum of Warning, Error matches and
                // Information does not. A null trace severity compares false.
                return trace.SeverityLevel >= _excludedMinSeverityLevel;
            }
        }

        return false;
    }

    private bool IsExcludedCategory(ITelemetry telemetry)
    {
        if (_excludedCategories?.Any() == true)
        {
            if (telemetry is ISupportProperties telemetryWithProperties && telemetryWithProperties.Properties.TryGetValue("CategoryName", out var categoryName))
            {
                if (!String.IsNullOrWhiteSpace(categoryName))
                {
                    // Prefixes match case-insensitively: "Microsoft." matches
                    // "microsoft.AspNetCore.Hosting".
                    return _excludedCategories.Any(c => categoryName.StartsWith(c, StringComparison.OrdinalIgnoreCase));
                }
            }
        }

        return false;
    }
}
