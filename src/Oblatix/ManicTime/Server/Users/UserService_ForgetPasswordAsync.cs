/*
 * Records a password-reset request on a stored user. It requires a reset secret and date, finds
 * the user by type and key, and saves the record returned by ForgetPassword.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.Users;
using JetBrains.Annotations;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService
    {
        [PublicAPI]
        public async Task<ServerUser> ForgetPasswordAsync(ManicTimeUser manicTimeUser,
            CancellationToken cancellationToken)
        {
            using var _ = Profiler.Task(nameof(UserService) + "." + nameof(ForgetPasswordAsync));

            // Both a non-empty secret and a date are required. A missing one is treated as a
            // caller error, so this throws instead of returning null.
            if(string.IsNullOrEmpty(manicTimeUser.PasswordResetSecret) ||
               !manicTimeUser.PasswordResetDate.HasValue)
            {
                throw new ArgumentException("ForgetPassword arguments are missing.");
            }

            var user = (await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(
                        manicTimeUser.UserType,
                        manicTimeUser.UserKey),
                    cancellationToken)
                .ConfigureAwait(false)).SingleOrDefault();

            // Returns null without saving when no user matches or the stored user has a non-empty
            // LockSecret. SingleOrDefault throws if more than one user matches.
            if(user == null ||
               !string.IsNullOrEmpty(user.LockSecret))
            {
                return null;
            }

            // The reset secret is stored protected, never raw; ResetPasswordAsync unprotects it.
            user = user.ForgetPassword(
                SecretHelpers.Protect(manicTimeUser.PasswordResetSecret),
                manicTimeUser.PasswordResetDate.Value);

            // The caller receives the record returned by the save, not the local copy.
            user = await _userDatabase.SaveAsync(user, cancellationToken).ConfigureAwait(false);

            return user;
        }
    }
}
