/*
 * Plain settable holder for the auth and portal server base URLs and the WebView login and logout
 * redirect values.
 */
namespace Cenovka.Model
{
    public class CenovkaClusterConfiguration
{
    public string AuthServerBaseUrl { get; set; }

    public string WebPortalServerBaseUrl { get; set; }

    public string CenovkaLocalAppOidcRedirectForWebView { get; set; }
    public string CenovkaLocalAppLogoutOidcRedirectForWebView { get; set; }
}
}
