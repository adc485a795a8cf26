/*
 * Removes the custom work-time feed settings owned by one user from the application settings. With
 * OpenIdConnect authentication and multitenancy enabled, it edits them through GetUpdaterAsync;
 * otherwise it uses the global-scope updater. Both branches filter, remove, write the list back
 * and commit, and they commit only when something was removed.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Server.Settings;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;
using Oblatix.ManicTime.Shared.Helpers;
using Oblatix.ManicTime.Shared.Multitenancy;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService
    {
        private async Task PropagateIdentityProviderChanges(int userId, CancellationToken cancellationToken)
        {
            var globalAppSettings = _globalAppSettings.GetSnapshot();

            // The authentication type must equal the exact string "OpenIdConnect", and both
            // conditions must hold to take this branch.
            if(globalAppSettings.AuthenticationType() == "OpenIdConnect" &&
               globalAppSettings.MultitenancyEnabled())
            {
                // The updater is acquired with CancellationToken.None, so only the commit below
                // honours the caller's token.
                using var updater = await _globalAppSettings.GetUpdaterAsync(CancellationToken.None);

                var feedSettingsList = updater.GetWorkTimeCustomWorkTime();

                // ToArray fixes the matches before RemoveRange edits the same list, so the removal
                // never enumerates a live query over that list.
                var updatedFeedSettings = feedSettingsList.Where(x => x.OwnerId == userId).ToArray();

                // With no matches nothing is committed, but the using declaration still disposes
                // the updater.
                if(updatedFeedSettings.Any())
                {
                    feedSettingsList.RemoveRange(updatedFeedSettings);

                    updater.SetWorkTimeCustomWorkTime(feedSettingsList);

                    await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
                }
            }
            else
            {
                using var updater =
                    await _globalAppSettings.GetUpdaterForGlobalScopeAsync(CancellationToken.None);

                var feedSettingsList = updater.GetWorkTimeCustomWorkTime();

                var updatedFeedList = feedSettingsList.Where(x => x.OwnerId == userId).ToArray();

                if(updatedFeedList.Any())
                {
                    feedSettingsList.RemoveRange(updatedFeedList);

                    updater.SetWorkTimeCustomWorkTime(feedSettingsList);

                    await updater.CommitAsync(cancellationToken).ConfigureAwait(false);
                }
            }
        }
    }
}
