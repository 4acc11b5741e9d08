/*
 * Builds OpenID Connect authorize and end-session URLs for the associated cluster's auth server,
 * and checks that a login answer matches the last request. The auth server base and the redirect
 * targets come from the cluster utilities, and the logout hint is the identity token kept in
 * settings. Each login call stores a fresh state and nonce in the instance. IsResponseToLastLogin
 * therefore succeeds only against the most recent GetAuthorizeUriForLogin on the same instance,
 * and a new login request replaces the values of the one before.
 */
using ZenbeFen;
using IdentityModel.Client;
using mikonboard.shared.xapps;
using System;
using System.Collections.Generic;

namespace Cenovka.Utilities;

public class CenovkaAuthUtilities : ICenovkaAuthUtilities
{
    private readonly ICenovkaClusterUtilities _cenovkaClusterUtilities;
    private readonly IZenbeFenSettings _zenbeFenSettings;
    private readonly ITokenUtilities _tokenUtilities;
    private string _loginState;
    private string _loginNonce;

    public CenovkaAuthUtilities(
        ICenovkaClusterUtilities cenovkaClusterUtilities, 
        IZenbeFenSettings zenbeFenSettings,
        ITokenUtilities tokenUtilities)
    {
        _cenovkaClusterUtilities = cenovkaClusterUtilities;
        _zenbeFenSettings = zenbeFenSettings;
        _tokenUtilities = tokenUtilities;
    }

    public (string authorizeUri, string nonce, string redirectUri) GetAuthorizeUriForLogin(bool useLoginExtension)
    {
        // Asks the authorize endpoint to return both an identity token and an access token
        // directly, as in the OIDC implicit flow.
        var responseType = "id_token token";
        var scope = "openid profile email projects-api";

        var selectedAuthServerFromInternet = _cenovkaClusterUtilities.GetAssociatedClusterAuthServer();

        var authorizeUrlInternal = (selectedAuthServerFromInternet + "/connect/authorize").Replace("//connect", "/connect");

        var authorizeUrl = new RequestUrl(authorizeUrlInternal);

        var dictionary = new Dictionary<string, string>();
        dictionary.Add("client_id", "cenovkaXApp2");
        dictionary.Add("response_type", responseType);
        dictionary.Add("scope", scope);

        string redirect = "";
        // The two login paths differ only in which redirect URI the cluster supplies. The chosen
        // redirect is also returned as the third tuple item.
        if (useLoginExtension)
        {
            redirect = _cenovkaClusterUtilities.GetClusterCenovkaLocalAppOidcRedirectForLoginExtension();
            dictionary.Add("redirect_uri", redirect);
        }
        else
        {
            redirect = _cenovkaClusterUtilities.GetClusterCenovkaLocalAppOidcRedirectForWebView();
            dictionary.Add("redirect_uri", redirect);
        }

        // State and nonce are kept until the next login, for IsResponseToLastLogin.
        _loginNonce = Guid.NewGuid().ToString("N");
        dictionary.Add("nonce", _loginNonce);

        var state = Guid.NewGuid().ToString("N");
        _loginState = state;
        dictionary.Add("state", state);

        var @params = new Parameters(dictionary);
        var authorizeUri = authorizeUrl.Create(@params);


        // The second tuple item is named nonce but holds the state value; the nonce itself stays
        // only in _loginNonce.
        return (authorizeUri, state, redirect);
    }

    /// <summary>
    /// True only for the answer to the last login built here: the same state, and an identity
    /// token whose nonce claim is the nonce sent with it.
    /// </summary>
    public bool IsResponseToLastLogin(string state, string identityToken)
    {
        // A null decode result gives a null nonce, which never equals the stored nonce once a
        // login has been built, so the answer is false. Before any login _loginState is null, so
        // the result is false for any input.
        var nonce = _tokenUtilities.DecodeToken(identityToken)?["nonce"]?.ToString();
        return _loginState != null && state == _loginState && nonce == _loginNonce;
    }

    /// <summary>
    /// https://docs.duendesoftware.com/identityserver/v7/endpoints/endsession/
    /// </summary>
    /// <returns></returns>
    public (string authorizeUri, string nonce, string redirectUri) GetAuthorizeUriForLogout(bool useLoginExtension)
    {
        var selectedAuthServerFromInternet = _cenovkaClusterUtilities.GetAssociatedClusterAuthServer();
        var authorizeUrlInternal = (selectedAuthServerFromInternet + "/connect/authorize").Replace("//connect", "/connect").Replace("authorize", "endsession");
        var authorizeUrl = new RequestUrl(authorizeUrlInternal);

        var dictionary = new Dictionary<string, string>();

        // The end-session hint is the identity token that settings hold from the last sign-in.
        dictionary.Add("id_token_hint", _zenbeFenSettings.ActiveUserIdentityToken);

        string redirect = "";
        if (useLoginExtension)
        {
            redirect = _cenovkaClusterUtilities.GetClusterCenovkaLocalAppLogoutOidcRedirectForLoginExtension();
            dictionary.Add("post_logout_redirect_uri", redirect);
        }
        else
        {
            redirect = _cenovkaClusterUtilities.GetClusterCenovkaLocalAppLogoutOidcRedirectForWebView();
            dictionary.Add("post_logout_redirect_uri", redirect);
        }

        // Unlike login, this state is not stored and uses the default hyphenated GUID format, so
        // IsResponseToLastLogin cannot check a logout answer.
        var state = Guid.NewGuid().ToString();
        dictionary.Add("state", state);

        var @params = new Parameters(dictionary);

        var authorizeUri = authorizeUrl.Create(@params);
        return (authorizeUri, state, redirect);
    }
}
