/*
 * Groups items by their primary team and drops items that have no team. The first overload
 * resolves the team through the item's user and a team dictionary. It then defers to the second
 * overload, which does the filtering and grouping.
 */
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.PrimaryTeams;

public static class PrimaryTeamAggregationExtensions
{
	public static IEnumerable<IGrouping<Team, T>> GroupByPrimaryTeam<T>(
		this IEnumerable<T> source,
		Func<T, ServerUser> getUser,
		IReadOnlyDictionary<int, Team> teamById)
	{
		return GroupByPrimaryTeam(
			source,
			a =>
			{
				var user = getUser(a);

				if (user?.PrimaryTeamId != null)
				{
					// An id that is missing from teamById gives null, so the item is dropped.
					return teamById.GetValueOrDefault(user.PrimaryTeamId.Value);
				}

				return null;
			});
	}

	public static IEnumerable<IGrouping<Team, T>> GroupByPrimaryTeam<T>(
		this IEnumerable<T> source,
		Func<T, Team?> getPrimaryTeam)
	{
		// Runs lazily: getPrimaryTeam is called only when the result is enumerated. Groups come
		// out in the order their team is first seen.
		return source
			.Select(a => new
			{
				Item = a,
				Team = getPrimaryTeam(a)
			})
			.Where(a => a.Team != null)
			.GroupBy(a => a.Team!, a => a.Item);
	}
}
