namespace Oblatix.ManicTime.Shared.Authentication;

/// <summary>
/// Hashes with ASP.NET Core Identity's password hasher.
/// </summary>
public class PasswordHasher : IPasswordHasher
{
    private readonly Microsoft.AspNetCore.Identity.PasswordHasher<object> _hasher = new();

    public string HashPassword(string password) => _hasher.HashPassword(null!, password);
}
