// Stands in for the maker's server and its sign-in service, written from the app's calls in
// src/ZenbeFen (CenovkaAuthUtilities, CenovkaTokenUtilities, WebAuthenticationCallbackActivity,
// CenovkaClusterUtilities): the OpenID Connect implicit flow's /connect/authorize and
// /connect/endsession, the tokens (JWTs signed with HMAC-SHA256 by a key the server holds), the
// bearer check of the API, and the cluster config file that points the app at this server.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Cenovka.CrossStack.Shared;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;

namespace CenovkaServer;

public class TokenService
{
    /// <summary>The audience of the access token: the API scope the app asks for.</summary>
    public const string ApiAudience = "projects-api";

    private readonly SymmetricSecurityKey _key;
    private readonly int _lifetimeSeconds;
    private readonly JwtSecurityTokenHandler _handler = new() { MapInboundClaims = false };

    public string Issuer { get; }
    public int LifetimeSeconds => _lifetimeSeconds;

    public TokenService(string issuer, ServerConfig config)
    {
        Issuer = issuer;
        var keyBytes = Convert.FromBase64String(config.TokenSigningKey ?? throw new InvalidDataException("server.json: TokenSigningKey missing"));
        if (keyBytes.Length < 32) throw new InvalidDataException("server.json: TokenSigningKey must be at least 32 bytes");
        _key = new SymmetricSecurityKey(keyBytes);
        _lifetimeSeconds = config.TokenLifetimeSeconds > 0 ? config.TokenLifetimeSeconds : 3600;
    }

    public (string IdToken, string AccessToken) Issue(AuditorRecord auditor, string clientId, string nonce, string scope, bool withAccessToken)
    {
        var now = DateTime.UtcNow;
        var expires = now.AddSeconds(_lifetimeSeconds);
        var credentials = new SigningCredentials(_key, SecurityAlgorithms.HmacSha256);
        var epoch = new DateTimeOffset(now).ToUnixTimeSeconds().ToString();

        string accessToken = null;
        if (withAccessToken)
        {
            var claims = new List<Claim>
            {
                new("sub", auditor.Id.ToString()),
                new("name", auditor.DisplayName ?? auditor.UserName),
                new("preferred_username", auditor.UserName),
                new("client_id", clientId),
                new("jti", Guid.NewGuid().ToString("N")),
                new("iat", epoch, ClaimValueTypes.Integer64),
                new(ClaimsNames.AssociatedAuditorId, auditor.Id.ToString()),
                new(ClaimsNames.ProjectsWithAuditorAccess, string.Join(",", auditor.ProjectIds)),
            };
            claims.AddRange(scope.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => new Claim("scope", s)));
            accessToken = _handler.WriteToken(new JwtSecurityToken(Issuer, ApiAudience, claims, now, expires, credentials));
        }

        var idClaims = new List<Claim>
        {
            new("sub", auditor.Id.ToString()),
            new("name", auditor.DisplayName ?? auditor.UserName),
            new("preferred_username", auditor.UserName),
            new("auth_time", epoch, ClaimValueTypes.Integer64),
            new("iat", epoch, ClaimValueTypes.Integer64),
        };
        if (!string.IsNullOrEmpty(auditor.Email)) idClaims.Add(new Claim("email", auditor.Email));
        if (!string.IsNullOrEmpty(nonce)) idClaims.Add(new Claim("nonce", nonce));
        if (accessToken != null)
        {
            // at_hash: left half of SHA-256 of the access token, base64url.
            var hash = SHA256.HashData(Encoding.ASCII.GetBytes(accessToken));
            idClaims.Add(new Claim("at_hash", Base64UrlEncoder.Encode(hash, 0, hash.Length / 2)));
        }
        var idToken = _handler.WriteToken(new JwtSecurityToken(Issuer, clientId, idClaims, now, expires, credentials));
        return (idToken, accessToken);
    }

    /// <summary>The access token's claims when signature, issuer, audience and lifetime hold; else null.</summary>
    public ClaimsPrincipal ValidateAccessToken(string token)
    {
        try
        {
            return _handler.ValidateToken(token, new TokenValidationParameters
            {
                ValidIssuer = Issuer,
                ValidAudience = ApiAudience,
                IssuerSigningKey = _key,
                ValidateIssuerSigningKey = true,
                RequireExpirationTime = true,
                ClockSkew = TimeSpan.FromMinutes(1),
            }, out _);
        }
        catch (Exception ex) when (ex is SecurityTokenException || ex is ArgumentException)
        {
            return null;
        }
    }
}

public static class SignIn
{
    public const string AuditorItem = "auditor";
    public const string PrincipalItem = "principal";

    /// <summary>Lets a request to /api through only with a valid access token of a known auditor; 401 otherwise.</summary>
    public static void UseBearerCheck(this WebApplication app, Store store, TokenService tokens)
    {
        app.Use(async (context, next) =>
        {
            if (context.Request.Path.StartsWithSegments("/api"))
            {
                var header = context.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header["Bearer ".Length..].Trim() : null;
                var principal = string.IsNullOrEmpty(token) ? null : tokens.ValidateAccessToken(token);
                AuditorRecord auditor = null;
                if (principal != null && Guid.TryParse(principal.FindFirst("sub")?.Value, out var auditorId))
                    lock (store.Gate) auditor = store.FindAuditor(auditorId);
                if (auditor == null)
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    context.Response.Headers.WWWAuthenticate = string.IsNullOrEmpty(token)
                        ? "Bearer"
                        : "Bearer error=\"invalid_token\"";
                    await context.Response.WriteAsync(string.IsNullOrEmpty(token)
                        ? "A bearer access token is required."
                        : "The access token is not valid (signature, issuer, audience, expiry or user).");
                    return;
                }
                context.Items[AuditorItem] = auditor;
                context.Items[PrincipalItem] = principal;
            }
            await next();
        });
    }

    public static void MapSignIn(this WebApplication app, Store store, TokenService tokens, string baseUrl)
    {
        var log = app.Logger;

        // OpenID Connect implicit flow: signs in the auditor its data names (login_hint picks one by
        // user name, else the first), no password, and redirects back with the tokens in the fragment.
        app.MapGet("/connect/authorize", (HttpRequest request) =>
        {
            string Q(string name) => request.Query[name].ToString();
            var clientId = Q("client_id");
            var responseType = Q("response_type");
            var scope = Q("scope");
            var redirectUri = Q("redirect_uri");
            var nonce = Q("nonce");
            var state = Q("state");
            var loginHint = Q("login_hint");

            // Any absolute redirect_uri is accepted as given, whereas an OpenID Connect provider
            // redirects only to a URI registered for the client.
            if (!Uri.TryCreate(redirectUri, UriKind.Absolute, out _))
                return Results.BadRequest("redirect_uri is missing or not an absolute URI.");

            IResult Error(string error, string description)
            {
                log.LogWarning("authorize refused: {Error} {Description}", error, description);
                return Results.Redirect(redirectUri + "#" + Fragment(
                    ("error", error), ("error_description", description), ("state", NullIfEmpty(state))));
            }

            var responseTypes = responseType.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Any non-empty client_id is accepted and becomes the id token's audience, whereas an
            // OpenID Connect provider refuses a client it has not registered.
            if (string.IsNullOrEmpty(clientId)) return Error("invalid_request", "client_id is missing");
            if (!responseTypes.Contains("id_token") || responseTypes.Any(t => t != "id_token" && t != "token"))
                return Error("unsupported_response_type", "response_type must be 'id_token' or 'id_token token'");
            if (!scope.Split(' ').Contains("openid")) return Error("invalid_scope", "scope must contain openid");
            if (string.IsNullOrEmpty(nonce)) return Error("invalid_request", "nonce is required for the implicit flow");

            AuditorRecord auditor;
            lock (store.Gate)
                auditor = string.IsNullOrEmpty(loginHint)
                    ? store.Auditors.FirstOrDefault()
                    : store.Auditors.FirstOrDefault(a => string.Equals(a.UserName, loginHint, StringComparison.OrdinalIgnoreCase));
            if (auditor == null) return Error("access_denied", "no such auditor");

            var withAccessToken = responseTypes.Contains("token");
            var (idToken, accessToken) = tokens.Issue(auditor, clientId, nonce, scope, withAccessToken);
            log.LogInformation("signed in {User} ({Id}) for client {Client}", auditor.UserName, auditor.Id, clientId);
            var fragment = withAccessToken
                ? Fragment(("id_token", idToken), ("access_token", accessToken), ("token_type", "Bearer"),
                    ("expires_in", tokens.LifetimeSeconds.ToString()), ("scope", scope), ("state", NullIfEmpty(state)))
                : Fragment(("id_token", idToken), ("scope", scope), ("state", NullIfEmpty(state)));
            return Results.Redirect(redirectUri + "#" + fragment);
        });

        // Sign-out: nothing is kept server-side, so it only sends the browser back.
        app.MapGet("/connect/endsession", (HttpRequest request) =>
        {
            var redirect = request.Query["post_logout_redirect_uri"].ToString();
            var state = request.Query["state"].ToString();
            log.LogInformation("end session (id_token_hint {Hint})", string.IsNullOrEmpty(request.Query["id_token_hint"]) ? "absent" : "given");
            if (string.IsNullOrEmpty(redirect)) return Results.Text("You are signed out.");
            if (!Uri.TryCreate(redirect, UriKind.Absolute, out _))
                return Results.BadRequest("post_logout_redirect_uri is not an absolute URI.");
            if (!string.IsNullOrEmpty(state))
                redirect += (redirect.Contains('?') ? "&" : "?") + "state=" + Uri.EscapeDataString(state);
            return Results.Redirect(redirect);
        });

        // Where the unused web-view sign-in of the app is told to come back to (cluster config).
        app.MapGet("/connect/webview-callback/{**rest}", () => Results.Text("Sign-in finished; return to the app."));

        // The cluster config file, at the same path as in CenovkaCluster.ConfigFileUrl, any cluster
        // name: every server address points at this server.
        app.MapGet("/cenovka-config/{file}", (string file) =>
        {
            if (!Regex.IsMatch(file, "^[A-Za-z0-9._]+-config\\.json$")) return Results.NotFound();
            var config = new
            {
                AuthServerBaseUrl = baseUrl,
                WebPortalServerBaseUrl = baseUrl,
                CenovkaLocalAppOidcRedirectForWebView = baseUrl + "/connect/webview-callback",
                CenovkaLocalAppLogoutOidcRedirectForWebView = baseUrl + "/connect/webview-callback/post-logout",
            };
            return Results.Content(JsonConvert.SerializeObject(config, Formatting.Indented), "application/json; charset=utf-8");
        });
    }

    private static string NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;

    private static string Fragment(params (string Name, string Value)[] parts)
        => string.Join("&", parts.Where(p => p.Value != null).Select(p => p.Name + "=" + Uri.EscapeDataString(p.Value)));
}
