// Stand-in for the portal's sign-in: every request is one signed-in user in role "csp".
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace Portal;

public class SignInStandIn(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    /// <summary>
    /// Names the scheme both when Program registers it and in the ticket issued here.
    /// </summary>
    public const string Scheme = "SignInStandIn";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // A non-empty authentication type makes IsAuthenticated true, and the default name and
        // role claim types let Identity.Name and IsInRole("csp") find these claims.
        var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, "Portal user"), new Claim(ClaimTypes.Role, "csp")], Scheme);
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), Scheme)));
    }
}
