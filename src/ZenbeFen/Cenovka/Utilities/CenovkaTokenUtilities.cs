/*
 * Writes the signed-in user's tokens and derived identity into settings, then announces the change
 * on the app event bus. Every call first resets all user fields to the guest state, so passing a
 * null token signs the user out. Only when both tokens are non-null are they stored, and the
 * subject claim becomes the user id.
 */
using System;
using ZenbeFen;
using mikonboard.shared.xapps;

namespace Cenovka.Utilities;

public class CenovkaTokenUtilities : ICenovkaTokenUtilities
{
    private readonly ITranslatorService _translatorService;
    private readonly ITokenUtilities _tokenUtilities;
    private readonly IZenbeFenSettingsSetter _zenbeFenSettings;
    private readonly IAppEventBusInvoker _appEventBus;

    public CenovkaTokenUtilities(ITranslatorService translatorService, ITokenUtilities tokenUtilities,
        IZenbeFenSettingsSetter zenbeFenSettings, IAppEventBusInvoker appEventBus)
    {
        _translatorService = translatorService;
        _tokenUtilities = tokenUtilities;
        _zenbeFenSettings = zenbeFenSettings;
        _appEventBus = appEventBus;
    }

    public void UpdateCenovkaSettingsFromTokens(string accessToken, string identityToken)
    {
        var pleaseLoginToSee = _translatorService.GetText("GuestPleaseLogIn");
        var unableToParse = _translatorService.GetText("UnableToParse");

        // zero init
        _zenbeFenSettings.ActiveUserId = null;
        _zenbeFenSettings.ActiveUsername = pleaseLoginToSee;
        _zenbeFenSettings.ActiveUserIdentityToken = null;
        _zenbeFenSettings.ActiveUserResourceAccessToken = null;
        _zenbeFenSettings.ActiveUserResourceRefreshToken = null;

        // we have tokens - initialize
        if (accessToken != null && identityToken != null)
        {
            _zenbeFenSettings.ActiveUserResourceAccessToken = accessToken;
            _zenbeFenSettings.ActiveUserIdentityToken = identityToken;

            // An empty identity token is still stored but not decoded, which leaves the id null
            // and the guest name in place.
            if (!string.IsNullOrWhiteSpace(identityToken))
            {
                var decodeToken = _tokenUtilities.DecodeToken(identityToken);
                // The user name is a placeholder at this point. The id comes from the token's
                // 'sub' claim, with a marker text when decoding or the claim yields nothing.
                _zenbeFenSettings.ActiveUsername = $"#! Loading...";
                _zenbeFenSettings.ActiveUserId = decodeToken?["sub"]?.ToString() ?? $"#! Unable to parse #";
            }
        }


        // Subscribers are notified before the timestamp is written, so a handler reading
        // ActiveUserLastUpdateInternalTimestamp still sees the previous value.
        this._appEventBus.RaiseUserTokenChanged();
        
        // just for lastUpdate
        this._zenbeFenSettings.ActiveUserLastUpdateInternalTimestamp = DateTimeOffset.Now;
    }
}
