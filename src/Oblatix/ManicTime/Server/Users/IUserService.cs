/*
 * The contract for managing users on the server. It covers creating, updating and deleting
 * accounts, password resets, e-mail changes, cleaning up references and expired resets, and
 * checking what one user may do to another.
 */
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users;

public interface IUserService
{
    Task ChangeUserEmailAsync(int userId, string email, CancellationToken cancellationToken);
    /// <summary>
    /// Takes the target user, the operation, and the id of the user who would perform it.
    /// </summary>
    Task<bool> UserHasOperationAsync(ServerUser user, ServerUserOperation serverUserOperation, int currentUserId, CancellationToken cancellationToken);
    Task<ServerUser> CreateUserAsync(IUserSource manicTimeUser, CancellationToken cancellationToken);
    /// <summary>
    /// May give null instead of the updated user.
    /// </summary>
    Task<ServerUser?> UpdateUserAsync(ServerUser serverUser, CancellationToken cancellationToken);
    Task RemoveAllExpiredPasswordResetsAsync(CancellationToken cancellationToken = default);
    Task RemoveAllUserReferences(ServerUser user, CancellationToken cancellationToken);
    Task<ServerUser?> ResetPasswordAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken);
    Task<ServerUser?> ResetPasswordHardAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken);
    Task RenameDuplicateUsernames(CancellationToken cancellationToken);
    Task Delete(int userId, CancellationToken cancellationToken);
    Task<ServerUser> ForgetPasswordAsync(ManicTimeUser manicTimeUser, CancellationToken cancellationToken);
}
