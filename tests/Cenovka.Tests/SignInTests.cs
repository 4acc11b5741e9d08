/*
 * Tests sign-in, sign-out, a login whose cluster configuration cannot be fetched, the login
 * callback's state check, and the guard before the browser opens. Each test drives the app through
 * Phone.Run and reads its settings through XAppsServiceLocator inside phone.On, so the container
 * is touched only on the app's UI thread. All tests share one running app, so a test first brings
 * the phone into the state it needs, and the cluster test puts the configuration host back in a
 * finally block.
 */
using System.Reflection;
using Cenovka.Droid.Services;
using Cenovka.Utilities;
using mikonboard.shared.xapps;
using ZenbeFen;

namespace Cenovka.Tests;

/// <summary>
/// xunit runs the tests of one collection one after another on the single Phone fixture, so the
/// signed-in state and the screen a test leaves are what the next test finds.
/// </summary>
[Collection("phone")]
public class SignInTests(Phone phone)
{
    /// <summary>
    /// The ActiveUserId that settings must hold after phone.SignIn, compared as text.
    /// </summary>
    private const string AuditorId = "a0d17000-0000-4000-8000-000000000001";

    [Fact]
    public void Signing_in_keeps_the_auditors_tokens_and_shows_the_name_from_the_server()
    {
        var screen = phone.SignIn();

        Assert.Contains("[label] auditor01", screen);
        // The three values are read in one phone.On call, so they come from the same moment on the
        // UI thread and return as a tuple.
        var (userId, accessToken, identityToken) = phone.On(() =>
        {
            var settings = XAppsServiceLocator.Resolve<IZenbeFenSettings>();
            return (settings.ActiveUserId, settings.ActiveUserResourceAccessToken, settings.ActiveUserIdentityToken);
        });
        Assert.Equal(AuditorId, userId);
        Assert.False(string.IsNullOrEmpty(accessToken));
        Assert.False(string.IsNullOrEmpty(identityToken));
    }

    [Fact]
    public void Signing_out_forgets_the_tokens_and_shows_a_guest()
    {
        phone.SignIn();
        phone.Run("menu");
        var screen = phone.Run("tap Logout");

        Assert.DoesNotContain("[label] auditor01", screen);
        Assert.False(phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSettings>().IsLoggedIn));
    }

    [Fact]
    public void A_sign_in_that_cannot_reach_the_cluster_shows_the_apps_message_above_the_technical_details()
    {
        // Signs out first when an earlier test left the phone signed in, so this test does not
        // depend on the order the tests run in.
        if (phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSettings>().IsLoggedIn))
        {
            phone.Run("menu");
            phone.Run("tap Logout");
        }
        // Resolved once, so the finally block uses the same utilities object to restore the
        // cluster.
        var clusters = phone.On(() => XAppsServiceLocator.Resolve<ICenovkaClusterUtilities>());
        // Falls back to the region that phone.SignIn picks when no cluster is associated yet.
        var cluster = phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSettings>().AssociatedCenovkaCluster ?? "Europe (EU1)");
        // The app runs in this process, so it sees this variable. Port 1 on loopback is chosen so
        // the configuration fetch fails.
        Environment.SetEnvironmentVariable("CENOVKA_CLUSTER_CONFIG_HOST", "http://127.0.0.1:1");
        try
        {
            // Choosing the cluster again drops the configuration loaded from the reachable server.
            phone.On(() => { clusters.AssociateCluster(cluster); return cluster; });
            phone.Run("menu");
            var screen = phone.Run("tap ChangeUser");

            // IndexOf gives -1 when the text is missing. The check "message >= 0 && message <
            // details" therefore needs both labels, with the app's message first. The screen is
            // passed as the failure text.
            var message = screen.IndexOf("[label] Unfortunatelly, we are not able to invoke login process.", StringComparison.Ordinal);
            var details = screen.IndexOf("[label] Unable to get file from Azure storage.", StringComparison.Ordinal);
            Assert.True(message >= 0 && message < details, screen);
        }
        finally
        {
            // Runs even when an assertion fails. It points the host back at phone.Server,
            // associates the cluster again so the configuration is loaded from there, and leaves
            // the login screen.
            Environment.SetEnvironmentVariable("CENOVKA_CLUSTER_CONFIG_HOST", phone.Server);
            phone.On(() => { clusters.AssociateCluster(cluster); return cluster; });
            phone.Run("back");
        }
    }

    [Fact]
    public void A_callback_that_does_not_answer_the_apps_own_login_is_not_taken_as_the_session()
    {
        // Signs in only to get real tokens for the auditor, then signs out, so any IsLoggedIn true
        // below can come only from the callback.
        phone.SignIn();
        var (accessToken, identityToken) = phone.On(() =>
        {
            var settings = XAppsServiceLocator.Resolve<IZenbeFenSettings>();
            return (settings.ActiveUserResourceAccessToken, settings.ActiveUserIdentityToken);
        });
        phone.Run("menu");
        phone.Run("tap Logout");

        // Tokens another app or page got hold of, sent with a state of its own, then with the
        // state of a login the app has just started.
        Callback(accessToken, identityToken, "foreign");
        // The first callback carried the state "foreign", which the app never issued.
        Assert.False(phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSettings>().IsLoggedIn));
        // GetAuthorizeUriForLogin(true) starts a login, and its nonce is sent as the state. The
        // tokens still belong to the earlier sign-in, so the session must stay signed out.
        var state = phone.On(() => XAppsServiceLocator.Resolve<ICenovkaAuthUtilities>().GetAuthorizeUriForLogin(true).nonce);
        Callback(accessToken, identityToken, state);
        Assert.False(phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSettings>().IsLoggedIn));
    }

    /// <summary>Starts the callback activity with the address a browser redirect would give it.</summary>
    private void Callback(string accessToken, string identityToken, string state) => phone.On(() =>
    {
        // The tokens go in the URI fragment after '#', and the callback activity reads them
        // together with the state from the Intent's data.
        var activity = new WebAuthenticationCallbackActivity
        {
            Intent = new Android.Content.Intent { Data = Android.Net.Uri.Parse($"cenovka2auth://localhost-preview#id_token={identityToken}&access_token={accessToken}&token_type=Bearer&state={state}") },
        };
        // OnCreate is not public, so it is called by reflection with a null bundle. The result of
        // Invoke is returned only so On<T> has a value to carry back.
        return typeof(WebAuthenticationCallbackActivity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(activity, [null]);
    });

    [Fact]
    public async Task The_browser_is_not_opened_without_a_callback_address()
    {
        // Called directly on the test thread, without phone.On. A null callback address must throw
        // before any page is opened.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => new DroidLoginExtension().BeginOpenPageAsync("http://127.0.0.1/connect/authorize", null));

        Assert.Equal("Callback url is not set.", error.Message);
    }
}
