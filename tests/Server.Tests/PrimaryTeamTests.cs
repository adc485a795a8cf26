/*
 * Checks how a user's primary team is kept. Saving a team or scheduling an update sets it in the
 * background, so WaitForPrimaryTeamAsync polls the user database until the expected team shows.
 * The tests cover a TeamDatabase save, a direct PrimaryTeamUpdater run over users and teams
 * written to disk, the delay in PrimaryTeamUpdaterScheduler, and the GroupByPrimaryTeam extension.
 */
using Oblatix.ManicTime.Server.PrimaryTeams;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Users;

namespace Server.Tests;

public class PrimaryTeamTests
{
    private static async Task<int?> PrimaryTeamAsync(ServerFactory factory, int userId) =>
        (await factory.Get<IUserDatabase>().GetAsync(UserDatabaseQuery.All.WithUserIds(userId), CancellationToken.None)).Single().PrimaryTeamId;

    /// <summary>
    /// Polls at most 50 times, 100 ms apart (about five seconds), and stops once the user has
    /// teamId. It returns a fresh read either way, so on timeout the assertion shows the actual
    /// value.
    /// </summary>
    private static async Task<int?> WaitForPrimaryTeamAsync(ServerFactory factory, int userId, int teamId)
    {
        for (var i = 0; i < 50 && await PrimaryTeamAsync(factory, userId) != teamId; i++)
            await Task.Delay(100);
        return await PrimaryTeamAsync(factory, userId);
    }

    [Fact]
    public async Task SavingATeam_SetsItsMembersPrimaryTeam()
    {
        using var factory = new ServerFactory();
        await factory.Get<TeamDatabase>().SaveAsync(new Team(4, "Team", [new TeamMember(2, null)]), CancellationToken.None);
        // Only the save is called; the primary team of member 2 is set without the test running
        // the updater.
        Assert.Equal(4, await WaitForPrimaryTeamAsync(factory, 2, 4));
    }

    [Fact]
    public async Task Update_KeepsAValidPrimaryTeam_ElseTakesTheFirstThatCanBeOne()
    {
        using var factory = new ServerFactory();
        factory.WriteUser(3, "keeps", new { primaryTeamId = 2 });
        factory.WriteUser(4, "environment only", new { primaryTeamId = 3 });
        factory.WriteUser(5, "lost team", new { primaryTeamId = 9 });
        factory.WriteUser(6, "deleted", new { primaryTeamId = 9, deleted = true });
        factory.Write("teams", "1", new Team(1, "First", [new TeamMember(3, null), new TeamMember(5, null)]));
        factory.Write("teams", "2", new Team(2, "Second", [new TeamMember(3, null)]));
        factory.Write("teams", "3", new Team(3, "Environment", [new TeamMember(4, 7)]));

        await factory.Get<PrimaryTeamUpdater>().UpdateAsync(CancellationToken.None);

        // Traced for users 3, 4, 5, 6, 2. User 3 is still in team 2 and keeps it. User 4's only
        // membership carries 7 and doesn't qualify, so it becomes null. User 5 lost team 9 and
        // takes team 1, its first. User 6 is deleted and keeps 9. Bob is in no team and stays
        // null.
        Assert.Equal([2, null, 1, 9, null], await Task.WhenAll(new[] { 3, 4, 5, 6, 2 }.Select(id => PrimaryTeamAsync(factory, id))));
    }

    [Fact]
    public async Task Schedule_CalledAgainWithinTheDelay_MovesTheRun()
    {
        using var factory = new ServerFactory();
        factory.Write("teams", "1", new Team(1, "Team", [new TeamMember(2, null)]));
        var scheduler = factory.Get<PrimaryTeamUpdaterScheduler>();
        for (var i = 0; i < 5; i++)
        {
            // Each call within the one-second delay pushes the run back; five calls 200 ms apart
            // span about a second of calls.
            scheduler.Schedule(TimeSpan.FromSeconds(1));
            await Task.Delay(200);
        }

        // Right after the last call, the run hasn't happened yet.
        Assert.Null(await PrimaryTeamAsync(factory, 2));
        // About a second after the last call the run sets team 1.
        Assert.Equal(1, await WaitForPrimaryTeamAsync(factory, 2, 1));
    }

    [Fact]
    public void GroupByPrimaryTeam_LeavesOutUsersWithoutAKnownPrimaryTeam()
    {
        var team = new Team(1, "Team", []);
        // Builds a user with just an id and a primary team; the other fields play no part in
        // grouping.
        ServerUser User(int id, int? primaryTeamId) => ServerUser.CreateNew("ManicTime", "k", "u", "d", null, null, null, null, null, primaryTeamId) with { UserId = id };
        var groups = new[] { User(1, 1), User(2, null), User(3, 5), User(4, 1) }
            .GroupByPrimaryTeam(u => u, new Dictionary<int, Team> { [1] = team }).ToArray();
        Assert.Equal(team, Assert.Single(groups).Key);
        // The group keeps the input order of its users, 1 then 4.
        Assert.Equal([1, 4], groups[0].Select(u => u.UserId));
    }
}
