using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using ApplicationModel = Microsoft.Maui.ApplicationModel.Platform;

namespace Cenovka.Droid.Services
{
    /// <summary>
    /// Exported lets the browser, which runs as another app, start this activity through the
    /// filter.
    /// </summary>
    [Activity(Label = "Cenovka - Post Login Interceptor", Exported = true)]
    [IntentFilter(actions: new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataSchemes = new[] { "cenovka2auth" }, DataHost = "localhost-preview")]
    public class WebAuthenticationCallbackActivity : WebAuthenticatorCallbackActivity
    {
        protected override void OnResume()
        {
            base.OnResume();

            ApplicationModel.OnResume(null);
        }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var cTokenUtilities = dalvetec.shared.xapps.XAppsServiceLocator.Resolve<Cenovka.Utilities.ICenovkaTokenUtilities>();
            // With no data link, the stored tokens are left unchanged.
            var dataUrl = Intent?.Data?.ToString();
            if (!string.IsNullOrWhiteSpace(dataUrl))
            {
                var urlUri = new Uri(dataUrl);

                var responseUrl = urlUri.ToString();

                // Any link containing post-logout anywhere, even inside a query value, counts as a
                // sign-out and clears both tokens.
                if (responseUrl.Contains("post-logout"))
                {
                    cTokenUtilities.UpdateCenovkaSettingsFromTokens(null, null);
                }
                else
                {
                    // Reads state and token parameters from the redirect's query or fragment.
                    var authorizeResponse = new IdentityModel.Client.AuthorizeResponse(responseUrl);
                    // Only the answer to the login this app started is taken as the session.
                    if (dalvetec.shared.xapps.XAppsServiceLocator.Resolve<Cenovka.Utilities.ICenovkaAuthUtilities>().IsResponseToLastLogin(authorizeResponse.State, authorizeResponse.IdentityToken))
                        cTokenUtilities.UpdateCenovkaSettingsFromTokens(authorizeResponse.AccessToken, authorizeResponse.IdentityToken);
                }

            }
        }
    }
}
