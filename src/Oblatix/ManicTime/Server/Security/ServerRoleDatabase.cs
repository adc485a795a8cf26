/*
 * Keeps server roles in the document database and can take one user id out of every role.
 */
using Oblatix.ManicTime.Shared.DocumentDb;

namespace Oblatix.ManicTime.Server.Security;

public class ServerRoleDatabase(DocumentDatabase documentDatabase)
{
    private const string Collection = "serverRoles";

    public Task<ServerRole[]> GetAllAsync(CancellationToken cancellationToken) => documentDatabase.GetAllAsync<ServerRole>(Collection, cancellationToken);

    public async Task RemoveUserFromAllServerRolesAsync(int userId, CancellationToken cancellationToken)
    {
        foreach (var role in await GetAllAsync(cancellationToken).ConfigureAwait(false))
        {
            // Only roles that hold the user are saved again; the other ids keep their order, and a
            // role left with no users is kept.
            if (role.Users.Contains(userId))
                await documentDatabase.SaveAsync(Collection, role.RoleId, role with { Users = role.Users.Where(u => u != userId).ToArray() }, cancellationToken).ConfigureAwait(false);
        }
    }
}
