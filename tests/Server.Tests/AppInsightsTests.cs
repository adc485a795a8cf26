/*
 * Tests how Application Insights sampling is extended and wired into the server. The first test
 * sends six items through ExtendedSamplingTelemetryProcessor into a recording sink and reads back
 * the SamplingPercentage each item ends with. The other two start the whole server through
 * ServerFactory, once with AppInsightsSampling settings and once without. They then look at the
 * processors of the default telemetry sink and at the captured log lines.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Oblatix.ManicTime.Server.AppInsights;

namespace Server.Tests;

public class AppInsightsTests
{
    /// <summary>
    /// Last link of the chain: keeps every item it is handed, so the test can count what the
    /// processor passed on.
    /// </summary>
    private sealed class Sink : ITelemetryProcessor
    {
        public List<ITelemetry> Items { get; } = [];
        public void Process(ITelemetry item) => Items.Add(item);
    }

    [Fact]
    public void Processor_RaisesTracesFromTheSeverity_AndItemsOfTheCategories_ToFullSampling()
    {
        var sink = new Sink();
        // Excluded category "Api" and a minimum severity of Warning; the sink is the next
        // processor.
        var processor = new ExtendedSamplingTelemetryProcessor(sink, ["Api"], SeverityLevel.Warning);
        var error = new TraceTelemetry("e", SeverityLevel.Error);
        var info = new TraceTelemetry("i", SeverityLevel.Information);
        // Expected to count as the Api category although it differs in case and carries a suffix
        // after a dot.
        var apiRequest = new RequestTelemetry { Properties = { ["CategoryName"] = "api.Users" } };
        var otherRequest = new RequestTelemetry { Properties = { ["CategoryName"] = "Other" } };
        var exception = new ExceptionTelemetry { SeverityLevel = SeverityLevel.Error };
        // Left out of the assertion below, but it must still reach the sink, as the count of 6
        // checks.
        var withoutSampling = new PerformanceCounterTelemetry();
        foreach (var item in new ITelemetry[] { error, info, apiRequest, otherRequest, exception, withoutSampling })
            processor.Process(item);

        // Traced: the Error trace is at or above Warning and gets 100; the Information trace is
        // untouched; the Api request gets 100; the other request is untouched. The Error exception
        // also stays null, so here the severity rule raises traces only.
        Assert.Equal([100, null, 100, null, null], new ISupportSampling[] { error, info, apiRequest, otherRequest, exception }.Select(i => i.SamplingPercentage));
        // Every item, raised or not, is passed on to the next processor.
        Assert.Equal(6, sink.Items.Count);
    }

    [Fact]
    public void Start_WithSampling_AddsTheProcessorAndLogsTheSettings()
    {
        // Configuration keys in colon form; the ":0" suffix makes the value the first element of a
        // list.
        using var factory = new ServerFactory(settings: new()
        {
            ["AppInsightsSampling:Percentage"] = "25",
            ["AppInsightsSampling:ExcludedTypes:0"] = "Request",
            ["AppInsightsSampling:ExcludedCategories:0"] = "Api",
            ["AppInsightsSampling:ExcludedMinSeverityLevel"] = "Warning",
        });
        var configuration = factory.Get<TelemetryConfiguration>();
        Assert.Contains(configuration.DefaultTelemetrySink.TelemetryProcessors, p => p is ExtendedSamplingTelemetryProcessor);
        // The settings are logged as JSON with the severity as its enum number: Warning is 2 in
        // SeverityLevel.
        Assert.Contains(factory.Logs, l => l.StartsWith("Sampling enabled: ") && l.Contains("\"ExcludedMinSeverityLevel\":2"));
    }

    [Fact]
    public void Start_WithoutSampling_LeavesTelemetryAlone()
    {
        using var factory = new ServerFactory();
        // With no AppInsightsSampling section, no processor is added and nothing is logged about
        // sampling.
        Assert.DoesNotContain(factory.Get<TelemetryConfiguration>().DefaultTelemetrySink.TelemetryProcessors, p => p is ExtendedSamplingTelemetryProcessor);
        Assert.DoesNotContain(factory.Logs, l => l.StartsWith("Sampling enabled"));
    }
}
