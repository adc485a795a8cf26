using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Logging;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.Users;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Oblatix.ManicTime.Server.Users;

/// <summary>
/// UserService handles the underlying database operations and 
/// performs the necessary operations including password resets.
/// </summary>
public partial class UserService : IUserService
{
    /// <summary>
    /// Resets the password of the manicTimeUser.
    /// Arguments:
    /// <paramref name="manicTimeUser"/> - The user whose password needs to be reset.
    /// <paramref name="cancellationToken"/> - Token to allow cancelling this operation.
    /// Returns:
    /// ServerUser - The user whose password has been reset, or null if the user or the reset secret does not match.
    /// 
    /// The user must have PasswordResetSecret, Password, Token, and CookieSecret configured.
    /// </summary>
    public async Task<ServerUser?> ResetPasswordAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken)
    {
        using var p = Profiler.Task($"{nameof(UserService)}.{nameof(ResetPasswordAsync)}");

        // Empty values count as missing, and the check throws before any database read.
        if (string.IsNullOrEmpty(manicTimeUser.PasswordResetSecret)
            || string.IsNullOrEmpty(manicTimeUser.Password)
            || string.IsNullOrEmpty(manicTimeUser.Token)
            || string.IsNullOrEmpty(manicTimeUser.CookieSecret))
        {
            throw new ArgumentException("ResetPassword arguments are missing.");
        }

        var users = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(manicTimeUser.UserType, manicTimeUser.UserKey), cancellationToken).ConfigureAwait(false);
        // SingleOrDefault throws if more than one user shares this type and key.
        var user = users.SingleOrDefault();
        // A missing user, a user with no stored reset secret, or a mismatch all return null alike.
        // The stored secret is unprotected before comparing with the supplied plain value.
        if (user?.PasswordResetSecret is null || SecretHelpers.Unprotect(user.PasswordResetSecret) != manicTimeUser.PasswordResetSecret)
        {
            return null;
        }

        // The password is stored only as a hash; the token and cookie secret are stored protected.
        var passwordHash = _passwordHasher.HashPassword(manicTimeUser.Password);
        string token = SecretHelpers.Protect(manicTimeUser.Token);
        string cookieSecret = SecretHelpers.Protect(manicTimeUser.CookieSecret);

        var updatedUser = user.ResetPassword(passwordHash, token, cookieSecret);
        return await _userDatabase.SaveAsync(updatedUser, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Resets the password of the manicTimeUser without checking the PasswordResetSecret.
    /// Arguments:
    /// <paramref name="manicTimeUser"/> - The user whose password needs to be reset.
    /// <paramref name="cancellationToken"/> - Token to allow cancelling this operation.
    /// Returns:
    /// ServerUser - The user whose password has been reset, or null if the user was not found.
    /// 
    /// The user must have Password, Token, and CookieSecret configured.
    /// </summary>
    public async Task<ServerUser?> ResetPasswordHardAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken)
    {
        using var p = Profiler.Task($"{nameof(UserService)}.{nameof(ResetPasswordHardAsync)}");

        // Unlike ResetPasswordAsync, no reset secret is required here.
        if (string.IsNullOrEmpty(manicTimeUser.Password)
            || string.IsNullOrEmpty(manicTimeUser.Token)
            || string.IsNullOrEmpty(manicTimeUser.CookieSecret))
        {
            throw new ArgumentException("ResetPasswordHard arguments are missing.");
        }

        var users = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(manicTimeUser.UserType, manicTimeUser.UserKey), cancellationToken).ConfigureAwait(false);
        var user = users.SingleOrDefault();
        if (user == null)
        {
            return null;
        }

        var passwordHash = _passwordHasher.HashPassword(manicTimeUser.Password);
        string token = SecretHelpers.Protect(manicTimeUser.Token);
        string cookieSecret = SecretHelpers.Protect(manicTimeUser.CookieSecret);

        var updatedUser = user.ResetPasswordHard(passwordHash, token, cookieSecret);
        return await _userDatabase.SaveAsync(updatedUser, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Renames duplicate users by appending an _old suffix to their user names.
    /// </summary>
    public async Task RenameDuplicateUsernames(CancellationToken cancellationToken)
    {
        using var p = Profiler.Task($"{nameof(UserService)}.{nameof(RenameDuplicateUsernames)}");

        var allUsers = await _userDatabase.GetAsync(UserDatabaseQuery.All, cancellationToken).ConfigureAwait(false);

        // Names that differ only in case count as duplicates. Blank names are skipped, and groups
        // of one are dropped.
        var j = allUsers.Where(u => !string.IsNullOrWhiteSpace(u.Username))
            .GroupBy(u => u.Username, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.ToArray())
            .Where(kvp => kvp.Value.Length > 1);

        foreach (var (username, list) in j)
        {
            // Windows lookup runs only under Windows authentication.
            var windowsUser = _globalAppSettings.GetSnapshot().AuthenticationType() == "Windows" ? _windowsUserFinder.Find(username) : null;
            // Falls back to the first user in the group when no Windows account was found or none
            // of the group has its SID.
            var activeUser = windowsUser != null ? list.SingleOrDefault(u => u.WindowsSid == windowsUser.Sid) ?? list[0] : list[0];
            int count = 0;
            foreach (var user in list.Where(a => a != activeUser))
            {
                // The first renamed user gets "_old", later ones "_old1", "_old2" and so on.
                var newUsername = user.Username + "_old" + (count != 0 ? count.ToString() : "");
                // Each rename is saved on its own, so a failure partway keeps the renames already
                // saved.
                await _userDatabase.SaveAsync(user.Update(newUsername, user.DisplayName, user.UserKey, null), cancellationToken).ConfigureAwait(false);
                ApplicationLog.WriteInfo($"User with id {user.UserId} renamed from {user.Username} to {newUsername}.");
                count++;
            }
        }
    }
}
