/*
 * Registers WindowsActiveDirectoryApi as the single shared IActiveDirectoryApi on Windows only; on
 * other platforms this adds nothing.
 */
using Autofac;

namespace Oblatix.ManicTime.Server.ActiveDirectory;

public static class ActiveDirectoryConfigurationExtensions
{
    public static ContainerBuilder RegisterActiveDirectory(this ContainerBuilder builder)
    {
        if (OperatingSystem.IsWindows())
        {
            builder.RegisterType<WindowsActiveDirectoryApi>().As<IActiveDirectoryApi>().SingleInstance();
        }

        return builder;
    }
}
