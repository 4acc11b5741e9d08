using Cenovka.Droid.Services;
using mikonboard.shared.xapps;
using ZenbeFen;

namespace Cenovka.Tests;

[Collection("phone")]
public class SignInTests(Phone phone)
{
    private const string AuditorId = "a0d17000-0000-4000-8000-000000000001";

    [Fact]
    public void Signing_in_keeps_the_auditors_tokens_and_shows_the_name_from_the_server()
    {
        var screen = phone.SignIn();

        Assert.Contains("[label] auditor01", screen);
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
    public async Task The_browser_is_not_opened_without_a_callback_address()
    {
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => new DroidLoginExtension().BeginOpenPageAsync("http://127.0.0.1/connect/authorize", null));

        Assert.Equal("Callback url is not set.", error.Message);
    }
}
