/*
 * Handles changing a user's e-mail, checking whether a user may perform an operation, and creating
 * and updating users in the user database. Each write path loads or builds a ServerUser, reassigns
 * it from methods such as Update, Archive or ResetPasswordHard, then saves it. Creating users and
 * checking operations both depend on IsUserCountBelowLicenseLimitAsync.
 */
using Oblatix.ManicTime.Server.LeaveOfAbsence.AllowedLeaves;
using Oblatix.ManicTime.Server.Settings;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Authentication;
using Oblatix.ManicTime.Shared.ProductivityAndCategories;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Timelines;
using Oblatix.ManicTime.Shared.Users;
using Microsoft.Win32;


namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService : IUserService
    {
        public async Task ChangeUserEmailAsync(int userId, string email, CancellationToken cancellationToken)
        {
            using var _ = Profiler.Task("UserService.ChangeUserEmailAsync");

            var users = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserIds(userId), cancellationToken).ConfigureAwait(false);
            // SingleOrDefault returns null when no user matches and throws if more than one does.
            var user = users.SingleOrDefault();

            if (user == null)
            {
                throw new NotFoundException($"User with id {userId} could not be found.");
            }

            switch (user.UserType)
            {
                case "ManicTime":
                    // ManicTime users get the e-mail as both the first and the third argument,
                    // while Windows users keep their username and key and only the e-mail changes.
                    user = user.Update(email, user.DisplayName, email);
                    break;
                case "Windows":
                    user = user.Update(user.Username, user.DisplayName, user.UserKey, email);
                    break;
                default:
                    // Any other user type is rejected here, before anything is saved.
                    throw new UserNotFoundException();
            }

            // When a password is set, it is reset with the hashes of two separately generated
            // tokens.
            if (user.Password != null)
            {
                user = user.ResetPasswordHard(user.Password, SecretHelpers.HashClientSideSecretToBase64(_tokenGenerator.Generate()!), SecretHelpers.HashClientSideSecretToBase64(_tokenGenerator.Generate()!));
            }

            // CancellationToken.None means a cancelled caller token cannot stop the save once the
            // checks have passed.
            await _userDatabase.SaveAsync(user, CancellationToken.None).ConfigureAwait(false);

            _logger.LogInformation("User updated: {UserId},{UserKey},{UserName}", user.UserId, user.UserKey, user.Username);
        }

        public async Task<bool> UserHasOperationAsync(ServerUser user, ServerUserOperation serverUserOperation, int currentUserId, CancellationToken cancellationToken)
        {
            var authType = _globalAppSettings.GetSnapshot().AuthenticationType();

            var userCountBelowLicenseLimit = await IsUserCountBelowLicenseLimitAsync(cancellationToken).ConfigureAwait(false);
            // The allowed set depends on the authentication type, the acting user's id and the
            // license headroom, so the same target user can yield different results for different
            // callers.
            var allowedOperations = new UsersAllowedOperationsBuilder(new UserAllowedOperationsBuilder(authType, currentUserId, userCountBelowLicenseLimit));
            return allowedOperations.GetAllowedOperations(user).Contains(serverUserOperation);
        }

        public async Task<ServerUser> CreateUserAsync(IUserSource manicTimeUser, CancellationToken cancellationToken)
        {
            using var _ = Profiler.Task("UserService.CreateUserAsync");

            // This is a direct cast, so any other IUserSource throws InvalidCastException.
            var user = (ManicTimeUser)manicTimeUser;

            if (string.IsNullOrEmpty(user.LockSecret) || string.IsNullOrEmpty(user.Username) || !user.ValidateEmail())
            {
                throw new ArgumentException("CreateUser arguments are invalid or missing.");
            }

            // Only the hash of LockSecret is passed to the new user.
            var secret = SecretHelpers.HashClientSideSecretToBase64(user.LockSecret);
            var newUser = ServerUser.CreateNew("ManicTime", user.UserKey, user.Username, user.DisplayName, null, null, null, null, secret, 1);
            var isBelowLicense = await IsUserCountBelowLicenseLimitAsync(cancellationToken).ConfigureAwait(false);
            if (!isBelowLicense)
                newUser = newUser.Archive();
            return await _userDatabase.SaveAsync(newUser, cancellationToken).ConfigureAwait(false);
        }


        public async Task<ServerUser?> UpdateUserAsync(ServerUser serverUser, CancellationToken cancellationToken)
        {
            var users = await _userDatabase.GetAsync(UserDatabaseQuery.All.WithUserTypeAndKey(serverUser.UserType, serverUser.UserKey), cancellationToken).ConfigureAwait(false);
            var user = users.SingleOrDefault();

            if (user == null)
            {
                return null;
            }

            // A match by type and key is saved with the supplied names and e-mail; no match returns
            // null without saving.
            var updatedUser = user.Update(serverUser.Username, serverUser.DisplayName, serverUser.UserKey, serverUser.Email);

            // The returned user is whatever the database save returns, not the local updatedUser.
            return await _userDatabase.SaveAsync(updatedUser, cancellationToken).ConfigureAwait(false);
        }
    }
}
