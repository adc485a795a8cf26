/*
 * Soft-deletes a user by saving the record returned by its Delete method, then clears the user's
 * remaining references through RemoveAllUserReferences.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared.Profiling;

namespace Oblatix.ManicTime.Server.Users
{
    public partial class UserService
    {
        public async Task Delete(int userId, CancellationToken cancellationToken)
        {
            using var _ = Profiler.Task(nameof(UserService) + "." + nameof(Delete));

            var user = (await _userDatabase.GetAsync(Shared.Users.UserDatabaseQuery.All.WithUserIds(userId),
                cancellationToken).ConfigureAwait(false)).SingleOrDefault();

            // A missing or already deleted user is not saved again, but the cleanup below still
            // runs, with user possibly null.
            if(user != null && !user.Deleted)
            {
                await _userDatabase.SaveAsync(user.Delete(), cancellationToken).ConfigureAwait(false);
            }

            await RemoveAllUserReferences(user, cancellationToken).ConfigureAwait(false);
        }
    }
}
