using Autofac;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;

internal static class DataProtectionConfiguration
{
    /// <summary>
    /// Tells ASP.NET Core Data Protection where to store keys when not running on Windows.
    /// </summary>
    /// <param name="services">The collection of services to add key management to</param>
    /// <param name="container">The DI container</param>
    public static void ConfigureDataProtectionKeys(this IServiceCollection services, IContainer container)
    {
        // On Windows nothing is registered here, so Data Protection keeps its default key storage
        // and encryption.
        if (OperatingSystem.IsWindows())
        {
            return;
        }

        var builder = services.AddDataProtection();
        builder.AddKeyManagementOptions(k =>
        {
            k.XmlEncryptor = new Microsoft.AspNetCore.DataProtection.XmlEncryption.NullXmlEncryptor();
            // The repository is resolved from the already built container, so it must be
            // registered there before this runs.
            k.XmlRepository = container.Resolve<DataProtectionKeyRepository>();
        });
    }
}
