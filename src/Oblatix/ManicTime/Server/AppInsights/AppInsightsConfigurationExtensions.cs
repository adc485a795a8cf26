/*
 * Turns on App Insights sampling on the default telemetry sink when a percentage is configured,
 * then logs the settings as JSON. The extended processor is added to the chain before the sampler,
 * so any item it marks already carries a 100 percentage when it reaches the sampler.
 */
using Oblatix.ManicTime.Shared;
using Microsoft.AspNetCore.Builder;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Oblatix.ManicTime.Server.AppInsights;

public static class AppInsightsConfigurationExtensions
{
    public static IApplicationBuilder ConfigureAppInsights(this IApplicationBuilder app)
    {
        var settings = app.ApplicationServices.GetService<IOptions<AppInsightsSamplingSettings>>().Value;
        // A null Percentage fails this pattern and leaves sampling off, as do out-of-range values
        // such as -1 or 150.
        if (settings.Percentage is >= 0 and <= 100)
        {
            var configuration = app.ApplicationServices.GetService<TelemetryConfiguration>();
            var telemetryProcessorChainBuilder = configuration.DefaultTelemetrySink.TelemetryProcessorChainBuilder;
            if (settings.ExcludedCategories != null || settings.ExcludedMinSeverityLevel != null)
            {
                telemetryProcessorChainBuilder.Use(next => new ExtendedSamplingTelemetryProcessor(next, settings.ExcludedCategories, settings.ExcludedMinSeverityLevel));
            }

            // Joins the excluded types into one comma-separated string for UseSampling, e.g.
            // ["Request","Exception"] becomes "Request,Exception"; no list passes null.
            var excludedTypes = settings.ExcludedTypes == null ? null : String.Join(",", settings.ExcludedTypes);
            telemetryProcessorChainBuilder.UseSampling(settings.Percentage.Value, excludedTypes);
            // Build must run after every Use call so the configured chain replaces the sink's
            // processors.
            telemetryProcessorChainBuilder.Build();

            var logger = app.ApplicationServices.GetService<ILoggerFactory>().CreateLogger(typeof(AppInsightsConfigurationExtensions).FullName);
            logger.LogInformation("Sampling enabled: " + settings.ToJson());
        }

        return app;
    }
}
