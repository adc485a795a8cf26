/*
 * Stores teams as documents keyed by team id and notifies subscribers after each save is written.
 * A save that throws publishes nothing.
 */
using System.Reactive.Subjects;
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Shared.Teams;

/// <summary>
/// Publishes TeamSaved after every save.
/// </summary>
public class TeamDatabase(DocumentDatabase documentDatabase) : IObservable<TeamSaved>
{
    private const string Collection = "teams";
    private readonly Subject<TeamSaved> _saved = new();

    public Task<Team[]> GetAllAsync(CancellationToken cancellationToken) => documentDatabase.GetAllAsync<Team>(Collection, cancellationToken);

    public async Task SaveAsync(Team team, CancellationToken cancellationToken)
    {
        await documentDatabase.SaveAsync(Collection, team.TeamId.ToString(), team, cancellationToken).ConfigureAwait(false);
        // Subscribers run inline here, before SaveAsync's task completes; one that throws fails
        // the task after the file is already written.
        _saved.OnNext(new TeamSaved(team));
    }

    public IDisposable Subscribe(IObserver<TeamSaved> observer) => _saved.Subscribe(observer);
}
