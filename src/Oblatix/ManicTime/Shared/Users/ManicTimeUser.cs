using System.Net.Mail;

namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// A user of the built-in authentication as a client sends it; the username is an e-mail address.
/// </summary>
public class ManicTimeUser : IUserSource
{
    public string UserType { get; set; } = "ManicTime";
    public string UserKey { get; set; }
    public string Username { get; set; }
    public string DisplayName { get; set; }
    public string? Password { get; set; }
    public string? Token { get; set; }
    public string? CookieSecret { get; set; }
    public string? LockSecret { get; set; }
    public string? PasswordResetSecret { get; set; }
    public DateTime? PasswordResetDate { get; set; }

    public bool ValidateEmail() => MailAddress.TryCreate(Username, out _);
}
