/*
 * Turns the lazy sequence of operations for one user into an array, so it is enumerated only once.
 */
using Oblatix.ManicTime.Shared.Users;

namespace Oblatix.ManicTime.Server.Users;

public class UsersAllowedOperationsBuilder(UserAllowedOperationsBuilder userAllowedOperationsBuilder)
{
    public ServerUserOperation[] GetAllowedOperations(ServerUser user) => userAllowedOperationsBuilder.Build(user).ToArray();
}
