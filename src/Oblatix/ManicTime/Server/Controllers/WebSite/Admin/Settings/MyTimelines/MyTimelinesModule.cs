/*
 * Registers the timelines controller service with Autofac as one shared instance per lifetime
 * scope.
 */
using Autofac;

namespace Oblatix.ManicTime.Server.Controllers.WebSite.Admin.Settings.MyTimelines;

public class MyTimelinesModule: Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<MyTimelinesControllerService>().InstancePerLifetimeScope();
    }
}
