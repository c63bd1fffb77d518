// Stand-in of NorreVio's back end: its tokens, its sign-in page and its website's pages. Tokens are JWTs signed with a
// key made for this run; the auth token and the refresh token carry the person's id (ClaimTypes.Sid)
// and addresses (ClaimTypes.Email), and the sign-in page writes them into the cookies the client's
// AuthTokenProvider reads.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using Microsoft.IdentityModel.Tokens;
using NodaTime;
using NorreVio.Api.Contracts.Person;
using NorreVio.Common;
using NorreVio.Common.Routes.App.Account;
using NorreVio.Common.Routes.App.Legal;
using NorreVio.Common.Routes.Client.Pages;

namespace NorreVio.Server;

public sealed class Tokens(IConfiguration configuration)
{
    private const string Issuer = "norrevio-stand-in";
    public const string AuthAudience = "norrevio-api";
    private const string RefreshAudience = "norrevio-refresh";
    private readonly SymmetricSecurityKey _key = new(RandomNumberGenerator.GetBytes(32));
    private readonly JwtSecurityTokenHandler _handler = new() { MapInboundClaims = false };

    /// <summary>Auth tokens last Auth:AuthTokenSeconds (15 minutes unless set); refresh tokens 30 days.</summary>
    public TimeSpan AuthTokenLifetime { get; } = TimeSpan.FromSeconds(configuration.GetValue("Auth:AuthTokenSeconds", 900));
    public TimeSpan RefreshTokenLifetime { get; } = TimeSpan.FromDays(30);

    public TokenValidationParameters Parameters(string audience = AuthAudience) => new()
    {
        ValidIssuer = Issuer,
        ValidAudience = audience,
        IssuerSigningKey = _key,
        ClockSkew = TimeSpan.FromSeconds(5),
        NameClaimType = ClaimTypes.Email,
    };

    public (string AuthToken, string RefreshToken) Issue(PersonReadDto person) =>
        (Write(person, AuthAudience, AuthTokenLifetime), Write(person, RefreshAudience, RefreshTokenLifetime));

    /// <summary>The person id a refresh token of this run names, or null if it is not one.</summary>
    public Guid? Redeem(string refreshToken)
    {
        try
        {
            var principal = _handler.ValidateToken(refreshToken, Parameters(RefreshAudience), out _);
            return Guid.TryParse(principal.FindFirst(ClaimTypes.Sid)?.Value, out var id) ? id : null;
        }
        catch (Exception ex) when (ex is SecurityTokenException or ArgumentException)
        {
            return null;
        }
    }

    private string Write(PersonReadDto person, string audience, TimeSpan lifetime)
    {
        var now = DateTime.UtcNow;
        // Built as a JwtSecurityToken so the claim types are written as given (no outbound mapping):
        // the client reads ClaimTypes.Sid and ClaimTypes.Email by their full names.
        var claims = new List<Claim>
        {
            new(ClaimTypes.Sid, person.PersonId.ToString()),
            new(ClaimTypes.Name, $"{person.GivenName} {person.FamilyName}"),
            new(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString("n")),
        };
        claims.AddRange(person.EmailAddresses.Select(e => new Claim(ClaimTypes.Email, e.Address)));
        var token = new JwtSecurityToken(Issuer, audience, claims, now, now + lifetime,
            new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));
        return _handler.WriteToken(token);
    }
}

/// <summary>
/// The sign-in stand-in at SignInRoute: a form asking for an email address. A new address signs a
/// person up, a known one signs them in; either way the tokens go into the client's cookies and the
/// browser returns to /dashboard (or to a local RedirectUrl).
/// </summary>
public static class SignInPage
{
    public const string AuthCookie = "norrevio_auth_token";
    public const string RefreshCookie = "norrevio_refresh_token";

    public static void Map(WebApplication app)
    {
        app.MapGet(SignInRoute.Template, (RequestDelegate)(ctx =>
            Form(ctx, 200, "", ctx.Request.Query["RedirectUrl"].ToString())));

        app.MapPost(SignInRoute.Template, (RequestDelegate)(async ctx =>
        {
            var form = await ctx.Request.ReadFormAsync();
            var address = form["EmailAddress"].ToString().Trim();
            var redirectUrl = form["RedirectUrl"].ToString();
            if (address.Length == 0)
            {
                await Form(ctx, 400, "", redirectUrl, "Please enter your email address.");
                return;
            }
            if (!new System.ComponentModel.DataAnnotations.EmailAddressAttribute().IsValid(address) || address.Contains(' '))
            {
                await Form(ctx, 400, address, redirectUrl, $"'{address}' is not an email address.");
                return;
            }

            var state = ctx.RequestServices.GetRequiredService<State>();
            var tokens = ctx.RequestServices.GetRequiredService<Tokens>();
            PersonReadDto person;
            lock (state.Lock) person = state.FindOrCreatePerson(address, SystemClock.Instance.GetCurrentInstant());
            var (authToken, refreshToken) = tokens.Issue(person);

            // Not HttpOnly: the client's JS (BrowserCookies.getAll) reads them, raw, from document.cookie.
            var options = new CookieOptions
            {
                Path = "/", HttpOnly = false, SameSite = SameSiteMode.Lax,
                Expires = DateTimeOffset.UtcNow + tokens.RefreshTokenLifetime,
            };
            ctx.Response.Cookies.Append(AuthCookie, authToken, options);
            ctx.Response.Cookies.Append(RefreshCookie, refreshToken, options);
            Console.WriteLine($"[sign-in] {address} signed in as {person.PersonId}");
            ctx.Response.Redirect(IsLocal(redirectUrl) ? redirectUrl : "/dashboard");
        }));
    }

    private static bool IsLocal(string url) =>
        url.StartsWith('/') && !url.StartsWith("//") && !url.StartsWith("/\\");

    private static Task Form(HttpContext ctx, int status, string address, string redirectUrl, string? error = null)
    {
        var e = HtmlEncoder.Default;
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "text/html; charset=utf-8";
        return ctx.Response.WriteAsync($"""
            <!DOCTYPE html>
            <html lang="en">
            <head><meta charset="utf-8"><meta name="viewport" content="width=device-width, initial-scale=1"><title>Sign in · NorreVio</title></head>
            <body style="font-family:sans-serif;max-width:30rem;margin:3rem auto">
            <h1>Sign in to NorreVio</h1>
            <p>Enter your email address. A new address creates an account.</p>
            {(error == null ? "" : $"<p role=\"alert\" style=\"color:#b00020\">{e.Encode(error)}</p>")}
            <form method="post" action="{SignInRoute.Template}">
            <input type="hidden" name="RedirectUrl" value="{e.Encode(redirectUrl)}">
            <label for="EmailAddress">Email address</label><br>
            <input id="EmailAddress" name="EmailAddress" type="email" value="{e.Encode(address)}" autocomplete="email" autofocus>
            <button type="submit">Sign in</button>
            </form>
            </body>
            </html>
            """);
    }
}

/// <summary>
/// The pages of the back end's website that the client links to: the home page (IndexRoute, where
/// deleting an account lands), pricing, and the legal pages, which it also embeds (the accept-terms
/// pages show TermsOfServiceEmbedRoute in an iframe). The stand-in holds none of their text.
/// </summary>
public static class WebsitePages
{
    public static void Map(WebApplication app)
    {
        (string Template, string Title)[] pages =
        [
            (IndexRoute.Template, "NorreVio"), (PricingRoute.Template, "Pricing"),
            (TermsOfServiceRoute.Template, "Terms of Service"), (TermsOfServiceEmbedRoute.Template, "Terms of Service"),
            (PrivacyRoute.Template, "Privacy Policy"), (GdprRoute.Template, "GDPR"),
            (DataProcessingAgreementRoute.Template, "Data Processing Agreement"),
        ];
        foreach (var (template, title) in pages)
            app.MapGet(template, () => Results.Content($"""
                <!DOCTYPE html>
                <html lang="en"><head><meta charset="utf-8"><title>{title} · NorreVio</title></head>
                <body style="font-family:sans-serif"><h1>{title}</h1>
                <p>{CompanyInformation.LegalName} (ABN {CompanyInformation.ABN}), published {CompanyInformation.TermsOfServicePublishedAt:yyyy-MM-dd}.</p>
                <p>This is the stand-in of NorreVio's back end, which does not hold the website's text.</p></body></html>
                """, "text/html; charset=utf-8"));
    }
}
