/*
 * Source of the current date and time, injected instead of calling DateTime.Now.
 */
namespace Oblatix.ManicTime.Shared.TimeProviders;

public interface ITimeProvider
{
    DateTime DateTimeNow();
}
