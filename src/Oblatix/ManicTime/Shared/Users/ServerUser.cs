/*
 * An immutable stored user. Each method returns a modified copy made with a with expression and
 * leaves the original unchanged. Password-reset state is kept as a pair of fields, a secret and a
 * date, and every method here either sets both or clears both.
 */
namespace Oblatix.ManicTime.Shared.Users;

/// <summary>
/// A stored user. Every change returns a new instance.
/// </summary>
public record ServerUser(
    int UserId,
    string UserType,
    string UserKey,
    string Username,
    string DisplayName,
    string? Email,
    string? Password,
    string? Token,
    string? CookieSecret,
    string? LockSecret,
    string? PasswordResetSecret,
    DateTime? PasswordResetDate,
    bool Archived,
    bool Deleted,
    string? WindowsSid,
    int? PrimaryTeamId)
{
    /// <summary>
    /// UserId 0 marks a user that is not saved yet; saving gives it the next free id.
    /// </summary>
    public static ServerUser CreateNew(string userType, string userKey, string username, string displayName, string? email,
        string? password, string? token, string? cookieSecret, string? lockSecret, int? primaryTeamId) =>
        new(0, userType, userKey, username, displayName, email, password, token, cookieSecret, lockSecret, null, null, false, false, null, primaryTeamId);

    /// <summary>
    /// A null email keeps the one stored.
    /// </summary>
    public ServerUser Update(string username, string displayName, string userKey, string? email = null) =>
        this with { Username = username, DisplayName = displayName, UserKey = userKey, Email = email ?? Email };

    /// <summary>
    /// Besides the new password, token and cookie secret, this clears the lock secret and both
    /// reset fields, so any pending reset is dropped.
    /// </summary>
    public ServerUser ResetPassword(string password, string token, string cookieSecret) =>
        this with { Password = password, Token = token, CookieSecret = cookieSecret, LockSecret = null, PasswordResetSecret = null, PasswordResetDate = null };

    /// <summary>
    /// Has the same effect as ResetPassword.
    /// </summary>
    public ServerUser ResetPasswordHard(string password, string token, string cookieSecret) => ResetPassword(password, token, cookieSecret);

    /// <summary>
    /// Sets the reset secret and the date together; RemoveResetPassword and ResetPassword clear
    /// them together.
    /// </summary>
    public ServerUser ForgetPassword(string passwordResetSecret, DateTime passwordResetDate) =>
        this with { PasswordResetSecret = passwordResetSecret, PasswordResetDate = passwordResetDate };

    public ServerUser RemoveResetPassword() => this with { PasswordResetSecret = null, PasswordResetDate = null };

    /// <summary>
    /// Sets only the flag; the document stays stored, and sign-in skips archived users.
    /// </summary>
    public ServerUser Archive() => this with { Archived = true };

    /// <summary>
    /// Marks the user deleted but keeps the document; UserDatabase.DeleteAsync is what removes the
    /// file.
    /// </summary>
    public ServerUser Delete() => this with { Deleted = true };
}
