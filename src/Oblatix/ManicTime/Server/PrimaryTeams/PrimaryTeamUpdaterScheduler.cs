using Microsoft.Extensions.Logging;

namespace Oblatix.ManicTime.Server.PrimaryTeams;

/// <summary>
/// Runs the updater once after the delay; a later call within the delay moves the run, so a burst
/// of calls gives one run. Runs never overlap.
/// </summary>
public class PrimaryTeamUpdaterScheduler
{
	readonly PrimaryTeamUpdater _primaryTeamUpdater;
	readonly ILogger<PrimaryTeamUpdaterScheduler> _logger;
	readonly CancellationTokenSource _stopping = new();
	readonly Timer _timer;
	Task _running = Task.CompletedTask;

	public PrimaryTeamUpdaterScheduler(PrimaryTeamUpdater primaryTeamUpdater, ILogger<PrimaryTeamUpdaterScheduler> logger)
	{
		_primaryTeamUpdater = primaryTeamUpdater;
		_logger = logger;
		_timer = new Timer(_ => Run());
	}

	public void Schedule(TimeSpan delay)
	{
		lock (_timer)
		{
			if (!_stopping.IsCancellationRequested)
				_timer.Change(delay, Timeout.InfiniteTimeSpan);
		}
	}

	/// <summary>
	/// Cancels what is pending and waits for a running update.
	/// </summary>
	public async Task StopAsync()
	{
		Task running;
		lock (_timer)
		{
			_stopping.Cancel();
			_timer.Dispose();
			running = _running;
		}

		await running.ConfigureAwait(false);
	}

	void Run()
	{
		lock (_timer)
		{
			if (!_stopping.IsCancellationRequested)
				_running = RunAfterAsync(_running);
		}
	}

	async Task RunAfterAsync(Task previous)
	{
		await previous.ConfigureAwait(false);
		try
		{
			await _primaryTeamUpdater.UpdateAsync(_stopping.Token).ConfigureAwait(false);
		}
		catch (OperationCanceledException) when (_stopping.IsCancellationRequested)
		{
		}
		catch (Exception exception)
		{
			_logger.LogError(exception, "Primary team update failed");
		}
	}
}
