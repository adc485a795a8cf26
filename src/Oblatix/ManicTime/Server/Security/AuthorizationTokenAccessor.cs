/*
 * Builds the authorization token for the caller of the current HTTP request, once for each
 * accessor instance.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Oblatix.ManicTime.Server.Security;

/// <summary>
/// Per request: the operations of every server role that lists the signed-in user's id.
/// </summary>
public class AuthorizationTokenAccessor(IHttpContextAccessor httpContextAccessor, ServerRoleDatabase serverRoleDatabase) : IAuthorizationTokenAccessor
{
    /// <summary>
    /// Cached after the first read, so role changes made later are not seen by this instance.
    /// </summary>
    private AuthorizationToken? _token;

    public AuthorizationToken Token => _token ??= CreateToken();

    private AuthorizationToken CreateToken()
    {
        // No request, no NameIdentifier claim, or a claim that is not a number gives NotSet.
        if (!int.TryParse(httpContextAccessor.HttpContext?.User.FindFirstValue(ClaimTypes.NameIdentifier), out var userId))
            return AuthorizationToken.NotSet;
        var roles = serverRoleDatabase.GetAllAsync(CancellationToken.None).GetAwaiter().GetResult();
        return new AuthorizationToken(roles.Where(r => r.Users.Contains(userId)).SelectMany(r => r.Operations));
    }
}
