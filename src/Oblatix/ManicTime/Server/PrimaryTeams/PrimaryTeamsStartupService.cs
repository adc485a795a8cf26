/*
 * On startup, schedules a first primary team update ten seconds later and begins watching team
 * saves. On shutdown, it undoes both.
 */
using Oblatix.ManicTime.Shared.StartupServices;

namespace Oblatix.ManicTime.Server.PrimaryTeams;

public class PrimaryTeamsStartupService(
	PrimaryTeamUpdaterScheduler primaryTeamUpdaterScheduler,
	PrimaryTeamSavedObserver primaryTeamSavedObserver)
	: IStartupService
{
	readonly PrimaryTeamUpdaterScheduler _primaryTeamUpdaterScheduler = primaryTeamUpdaterScheduler;
	readonly PrimaryTeamSavedObserver _primaryTeamSavedObserver = primaryTeamSavedObserver;

	public Task<StartupServiceStartResult> StartAsync(CancellationToken cancellationToken)
	{
		_primaryTeamUpdaterScheduler.Schedule(TimeSpan.FromSeconds(10));
		_primaryTeamSavedObserver.Start();

		return Task.FromResult(StartupServiceStartResult.Succeeded);
	}

	public async Task StopAsync(CancellationToken cancellationToken)
	{
		// The observer is stopped first, so no new Schedule calls arrive while the scheduler is
		// stopping.
		_primaryTeamSavedObserver.Stop();

		await _primaryTeamUpdaterScheduler.StopAsync();
	}
}
