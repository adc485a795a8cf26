/*
 * A hosted service that starts each registered startup service in registration order when the host
 * starts, waiting for one before starting the next, and logs each result.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Oblatix.ManicTime.Shared.StartupServices;

namespace Oblatix.ManicTime.Server.Setup;

/// <summary>
/// Starts every IStartupService when the server starts and stops them, last first, on shutdown.
/// </summary>
public class StartupServicesHostedService(IEnumerable<IStartupService> startupServices, ILogger<StartupServicesHostedService> logger) : IHostedService
{
    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // A service that throws ends the loop, so the services after it never start.
        foreach (var service in startupServices)
        {
            var result = await service.StartAsync(cancellationToken).ConfigureAwait(false);
            logger.LogInformation("Startup service {Service}: {Result}", service.GetType().Name, result);
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Stopping runs in reverse, so each service stops before the ones registered ahead of it.
        foreach (var service in startupServices.Reverse())
            await service.StopAsync(cancellationToken).ConfigureAwait(false);
    }
}
