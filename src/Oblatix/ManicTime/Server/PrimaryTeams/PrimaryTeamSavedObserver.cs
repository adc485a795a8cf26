/*
 * Reacts to each TeamSaved event by asking the scheduler for a primary team update one second
 * later, handled on the task pool.
 */
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.Teams;
using System.Reactive.Linq;

namespace Oblatix.ManicTime.Server.PrimaryTeams;

public class PrimaryTeamSavedObserver(
	IObservable<TeamSaved> teamSavedObservable,
	PrimaryTeamUpdaterScheduler primaryTeamUpdaterScheduler)
{
	readonly IObservable<TeamSaved> _teamSavedObservable = teamSavedObservable;
	readonly PrimaryTeamUpdaterScheduler _primaryTeamUpdaterScheduler = primaryTeamUpdaterScheduler;
	IDisposable? _subscription;

	public void Start()
	{
		// A repeated Start keeps the existing single subscription.
		if (_subscription != null)
		{
			return;
		}

		_subscription = _teamSavedObservable
			.ObserveOn(Schedulers.TaskPool)
			.Subscribe(
				_ =>
				{
					_primaryTeamUpdaterScheduler.Schedule(TimeSpan.FromSeconds(1));
				});
	}

	public void Stop()
	{
		_subscription?.Dispose();
		// Clearing the field lets Start subscribe again later.
		_subscription = null;
	}
}
