using Microsoft.Extensions.Logging;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.PrimaryTeams;

public class PrimaryTeamUpdater(IUserDatabase userDatabase, TeamDatabase teamDatabase, ILogger<PrimaryTeamUpdater> logger)
{
	/// <summary>
	/// Each user who is not deleted keeps a primary team that still exists and can be one, else
	/// gets the first team that can be, else none. Only changed users are saved.
	/// </summary>
	public async Task UpdateAsync(CancellationToken cancellationToken)
	{
		var teams = (await teamDatabase.GetAllAsync(cancellationToken).ConfigureAwait(false)).OrderBy(t => t.TeamId).ToArray();
		var users = await userDatabase.GetAsync(UserDatabaseQuery.All, cancellationToken).ConfigureAwait(false);
		var changed = 0;
		foreach (var user in users.Where(u => !u.Deleted))
		{
			var primaryTeam = teams.FirstOrDefault(t => t.TeamId == user.PrimaryTeamId && t.CanBePrimaryTeamForUser(user.UserId))
				?? teams.FirstOrDefault(t => t.CanBePrimaryTeamForUser(user.UserId));
			if (primaryTeam?.TeamId != user.PrimaryTeamId)
			{
				await userDatabase.SaveAsync(user with { PrimaryTeamId = primaryTeam?.TeamId }, cancellationToken).ConfigureAwait(false);
				changed++;
			}
		}

		logger.LogInformation("Primary teams updated: {Count} users changed", changed);
	}
}
