/*
 * Deletes everything tied to one server user, and then the user record. The first block runs
 * inside a user context built from that user: it deletes timelines, server-role membership,
 * leaves, notifications and allowed leaves, and with multitenancy also leave types, tag
 * combination lists and every assignment. After that scope is disposed, the user is removed from
 * teams, identity-provider changes are propagated, screenshots are deleted and the user's global
 * settings are cleared. Without multitenancy, only that user's assignments are deleted. The user
 * row goes last.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac.Features.OwnedInstances;
using Oblatix.ManicTime.Server.AppSettings;
using Oblatix.ManicTime.Server.LeaveOfAbsence.AllowedLeaves;
using Oblatix.ManicTime.Server.Screenshots;
using Oblatix.ManicTime.Server.Security;
using Oblatix.ManicTime.Server.Settings;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Profiling;
using Oblatix.ManicTime.Shared.Teams;
using Oblatix.ManicTime.Shared.Users;
using Microsoft.Extensions.Logging;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService : IUserService
    {
        #region methods ------------------------------------------------------------------------------------------------

        public async Task RemoveAllUserReferences(ServerUser user, CancellationToken cancellationToken)
        {
            using var profiler = Profiler.Task("UserService.RemoveAllUserReferences");

            // The context uses AuthorizationToken.NotSet and the user's settings scope; everything
            // from the team cleanup on runs after this scope has been disposed.
            using (_userContextScopeFactory.Create(new UserContext(user, AuthorizationToken.NotSet, SettingsScopes.User(user.UserId))))
            {
                await DeleteUserTimelinesAsync(user.UserId, cancellationToken).ConfigureAwait(false);

                await _serverRoleDatabase.RemoveUserFromAllServerRolesAsync(user.UserId, cancellationToken);

                // remove leaves
                await _leaveService.DeleteAllForUserAsync(user.UserId, cancellationToken);

                // remove notification
                await _notificationService.DeleteAllForUser(user.UserId, cancellationToken);

                // remove allowed leave
                var allowedLeaves = (await _annualLeaveDatabase.GetAllAsync(cancellationToken).ConfigureAwait(false)).Where(l => l.UserId == user.UserId).ToArray();
                // Allowed leaves are loaded in full and filtered in memory. Each delete passes
                // CancellationToken.None, and the token is not checked between iterations, so a
                // cancel request does not stop this loop.
                foreach (var leave in allowedLeaves)
                    await _annualLeaveDatabase.DeleteAsync(leave.Id, CancellationToken.None).ConfigureAwait(false);

                // With multitenancy these calls are not filtered by user: the leave types, the tag
                // combination lists and all assignments from the updater are deleted.
                if (_multitenancySettings.Enabled)
                {
                    await _leaveTypeDatabase.DeleteAllForTenantAsync(cancellationToken).ConfigureAwait(false);
                    await _tagCombinationListDatabase.DeleteAllForTenantAsync(cancellationToken).ConfigureAwait(false);
                    // The updater only records DeleteAll; CommitAsync persists it, and the updater
                    // is disposed when this block ends.
                    using var assignmentUpdater = await _assignmentUpdaterFactory.CreateAsync(cancellationToken).ConfigureAwait(false);
                    assignmentUpdater.DeleteAll();
                    await assignmentUpdater.CommitAsync(cancellationToken).ConfigureAwait(false);
                }
            }

            // remove team access
            var teams = await _teamDatabase.GetAllAsync(cancellationToken).ConfigureAwait(false);
            foreach (var team in teams)
            {
                // Only teams that contain the user are saved, and each is saved as the result of
                // RemoveMember.
                if (team.Members.Any(m => m.UserId == user.UserId))
                    await _teamDatabase.SaveAsync(team.RemoveMember(user.UserId), cancellationToken).ConfigureAwait(false);
            }

            // Delete custom user work time settings.
            await PropagateIdentityProviderChanges(user.UserId, cancellationToken).ConfigureAwait(false);

            // Delete screenshots.
            await _screenshotsDiagnosticsService.DeleteScreenshotsForUserAsync(user.UserId.ToString(), cancellationToken).ConfigureAwait(false);

            // A way to actively clean up invalid values from a _global_ (not multi-tenant storage).
            {
                // The updater is limited to a "User" scope keyed by the id string. Every root key
                // in it is deleted, the email report garbage is collected, and one CommitAsync
                // persists it all.
                using var globalAppSettings = await _globalAppSettings.GetUpdaterAsync(
                    scopes: [new SettingsScope("User", user.UserId.ToString())], cancellationToken: cancellationToken).ConfigureAwait(false);
                foreach (var rootKey in globalAppSettings.GetAllRootKeys())
                    globalAppSettings.Delete(rootKey);
                globalAppSettings.CollectUserEmailReportGarbage(user.UserId, _logger, _timeProvider);
                await globalAppSettings.CommitAsync(cancellationToken).ConfigureAwait(false);
            }

            // Without multitenancy, remove only the assignments of this user.
            if (!_multitenancySettings.Enabled)
            {
                using var assignmentUpdater = await _assignmentUpdaterFactory.CreateAsync(cancellationToken).ConfigureAwait(false);
                // For example, with user 7 only assignments whose UserId is 7 are removed, and
                // other users' assignments stay.
                assignmentUpdater.DeleteRange(a => a.UserId == user.UserId);
                await assignmentUpdater.CommitAsync(cancellationToken).ConfigureAwait(false);
            }

            // last thing to delete is user because other entities could have foreign key to user
            await _userDatabase.DeleteAsync(user.UserId, cancellationToken).ConfigureAwait(false);
        }

        #endregion
    }
}
