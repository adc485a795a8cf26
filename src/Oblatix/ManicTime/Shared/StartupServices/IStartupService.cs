namespace Oblatix.ManicTime.Shared.StartupServices;

/// <summary>
/// Started once when the server starts, and stopped when it shuts down.
/// </summary>
public interface IStartupService
{
    Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken);

    Task StopAsync(CancellationToken cancellationToken);
}
