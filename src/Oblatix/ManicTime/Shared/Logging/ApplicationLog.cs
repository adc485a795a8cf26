using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Oblatix.ManicTime.Shared.Logging;

/// <summary>
/// The program's own log for code that has no logger of its own; the program sets Logger at start.
/// </summary>
public static class ApplicationLog
{
    public static ILogger Logger { get; set; } = NullLogger.Instance;

    public static void WriteInfo(string message) => Logger.LogInformation(message);
}
