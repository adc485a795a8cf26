/*
 * Looks up a domain account by name through AccountManagement and gives its SID as a
 * WindowsAccount; it runs on Windows only.
 */
using System.DirectoryServices.AccountManagement;
using System.Runtime.Versioning;

namespace Oblatix.ManicTime.Server.ActiveDirectory;

[SupportedOSPlatform("windows")]
public class WindowsActiveDirectoryApi : IActiveDirectoryApi
{
    public WindowsAccount? Find(string username)
    {
        using var context = new PrincipalContext(ContextType.Domain);
        using var user = UserPrincipal.FindByIdentity(context, username);
        // A name with no match gives null rather than an account.
        return user == null ? null : new WindowsAccount(user.Sid.Value);
    }
}
