namespace Cenovka.Utilities;

/// <summary>
/// Builds the OpenID Connect authorize URLs for login and logout.
/// </summary>
public interface ICenovkaAuthUtilities
{
    (string authorizeUri, string nonce, string redirectUri) GetAuthorizeUriForLogin(bool useLoginExtension);

    bool IsResponseToLastLogin(string state, string identityToken);

    (string authorizeUri, string nonce, string redirectUri) GetAuthorizeUriForLogout(bool useLoginExtension);
}
