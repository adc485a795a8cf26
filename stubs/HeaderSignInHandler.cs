// Stand-in for the sign-in service, which is not rebuilt here. It signs in the existing user,
// neither archived nor deleted, whose username the X-User request header names, and nothing else.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;
using Oblatix.ManicTime.Shared.Users;

public class HeaderSignInHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IUserDatabase userDatabase)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "Header";
    public const string HeaderName = "X-User";

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var username = Request.Headers[HeaderName].ToString();
        if (username == "")
            return AuthenticateResult.NoResult();
        var users = await userDatabase.GetAsync(UserDatabaseQuery.All, Context.RequestAborted);
        var user = users.FirstOrDefault(u => u.Username == username && !u.Archived && !u.Deleted);
        if (user == null)
            return AuthenticateResult.Fail("Unknown user.");
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, user.UserId.ToString()), new Claim(ClaimTypes.Name, user.Username)], SchemeName);
        return AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName));
    }
}
