using System.Collections.Concurrent;
using System.Reactive.Disposables;

namespace Oblatix.ManicTime.Shared.Timelines.Locking;

/// <summary>
/// One lock per timeline key.
/// </summary>
public class TimelineLockService
{
    private readonly ConcurrentDictionary<string, SemaphoreSlim> _locks = new();

    /// <summary>
    /// Throws TimeoutException when the lock is not had within the timeout.
    /// </summary>
    public async Task<IDisposable> LockTimelineForUpdateAsync(string timelineKey, TimeSpan timeout, CancellationToken cancellationToken)
    {
        var semaphore = _locks.GetOrAdd(timelineKey, _ => new SemaphoreSlim(1, 1));
        if (!await semaphore.WaitAsync(timeout, cancellationToken).ConfigureAwait(false))
            throw new TimeoutException("Timeline " + timelineKey + " is locked.");
        return Disposable.Create(() => semaphore.Release());
    }
}
