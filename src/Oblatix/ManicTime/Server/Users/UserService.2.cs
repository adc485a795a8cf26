/*
 * Clears stale password resets by loading every user, picking those that hold a reset secret dated
 * more than a day ago or not dated at all, and saving each one back without the reset.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.TimeProviders;
using Oblatix.ManicTime.Shared.Users;
namespace Oblatix.ManicTime.Server.Users;

public partial class UserService : IUserService
{
    public async Task RemoveAllExpiredPasswordResetsAsync(CancellationToken cancellationToken = default(CancellationToken))
    {
        using IDisposable intervalTask = Profiler.Task("UserService.RemoveAllExpiredPasswordResetsAsync");

        foreach (ServerUser serverUser in (await _userDatabase.GetAsync(UserDatabaseQuery.All, cancellationToken).ConfigureAwait(false)).Where(delegate(ServerUser a)
        {
            if (a.PasswordResetSecret == null)
            {
                return false;
            }
            DateTime? passwordResetDate = a.PasswordResetDate;
            if (!passwordResetDate.HasValue)
            {
                // A secret with no reset date cannot be aged, so it is treated as expired.
                return true;
            }
            DateTime now = Clock.System.DateTimeNow();
            TimeSpan timeSpan = now.Subtract(passwordResetDate.Value);
            // Strictly greater than one day: a reset 25 hours old (1.04 days) is removed, one
            // exactly 24 hours old is kept.
            return timeSpan.TotalDays > 1.0;
        }))
        {
            // Saves users one at a time, storing the value returned by RemoveResetPassword.
            await _userDatabase.SaveAsync(serverUser.RemoveResetPassword(), cancellationToken).ConfigureAwait(false);
        }
    }
}
