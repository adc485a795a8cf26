using System.Diagnostics;
using System.Reactive.Disposables;

namespace Oblatix.ManicTime.Shared.Profiling;

/// <summary>
/// Times a piece of work as an Activity, seen by whatever listens to the source.
/// </summary>
public static class Profiler
{
    private static readonly ActivitySource Source = new("Oblatix.ManicTime.Profiler");

    public static IDisposable Task(string name) => Source.StartActivity(name) ?? Disposable.Empty;
}
