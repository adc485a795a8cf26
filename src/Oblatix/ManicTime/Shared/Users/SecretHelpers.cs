using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.DataProtection;

namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// Protect and Unprotect use ASP.NET Core Data Protection; the program calls Initialize at start.
/// </summary>
public static class SecretHelpers
{
    private static IDataProtector? _protector;

    public static void Initialize(IDataProtectionProvider provider) => _protector = provider.CreateProtector(nameof(SecretHelpers));

    public static string Protect(string value) => _protector!.Protect(value);

    public static string Unprotect(string value) => _protector!.Unprotect(value);

    /// <summary>
    /// SHA-256 of the UTF-8 secret, as Base64.
    /// </summary>
    public static string HashClientSideSecretToBase64(string secret) => Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(secret)));
}
