using Oblatix.ManicTime.Shared.Teams;

namespace Oblatix.ManicTime.Server.PrimaryTeams;

public static class PrimaryTeamExtensions
{
	/// <summary>
	/// Determines if a specific team can be a primary team for a specific user.
	/// </summary>
	public static bool CanBePrimaryTeamForUser(this Team team, int userId) =>
		team.Members.Any(a => a.UserId == userId
			&& a.EnvironmentId == null); // Primary team must be not an environment specific team
}
