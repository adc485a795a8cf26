/*
 * Provides the system clock behind ITimeProvider; it returns local time, not UTC.
 */
namespace Oblatix.ManicTime.Shared.TimeProviders;

public static class Clock
{
    public static ITimeProvider System { get; } = new SystemTimeProvider();

    private class SystemTimeProvider : ITimeProvider
    {
        public DateTime DateTimeNow() => DateTime.Now;
    }
}
