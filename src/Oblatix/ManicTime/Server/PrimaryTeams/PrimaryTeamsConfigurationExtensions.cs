/*
 * Registers the primary team services as single instances, so the observer and the startup service
 * share one scheduler.
 */
using Autofac;

namespace Oblatix.ManicTime.Server.PrimaryTeams;

public static class PrimaryTeamsConfigurationExtensions
{
	public static ContainerBuilder RegisterPrimaryTeams(this ContainerBuilder builder)
	{
		builder.RegisterType<PrimaryTeamSavedObserver>().SingleInstance();
		builder.RegisterType<PrimaryTeamUpdater>().SingleInstance();
		builder.RegisterType<PrimaryTeamUpdaterScheduler>().SingleInstance();
		return builder;
	}
}
