/*
 * Runs OpenID Connect login and logout inside the embedded WvLogin WebView and closes the page
 * when a flow ends. StartLoginFlow and StartLogoutFlowAsync build the request URL, keep its state
 * value in _currentCsrfToken, mark the flow as running in _authFlowWasActived and point WvLogin at
 * the URL. WvLogin_Navigated watches each navigation for the app's own login or logout redirect.
 * On login it checks the state, saves the tokens, loads the user info and pops the page; on logout
 * it clears the user data and pops the page. OnAppearing compares the flow start time with the
 * settings' ActiveUserLastUpdateInternalTimestamp to decide whether to start a flow or close the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZenbeFen.Services;
using Cenovka.CrossStack.Shared.DTO;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using IdentityModel.Client;
using mikonboard.shared.xapps;
using Cenovka.Utilities;


namespace ZenbeFen.Views
{
    public partial class AuthWebviewPage : ContentPage
    {
        /// <summary>
        /// Holds the state sent with the latest request: for login it is the nonce from
        /// GetAuthorizeUriForLogin, for logout a new GUID. WvLogin_Navigated compares the state on
        /// the login redirect with it.
        /// </summary>
        private string _currentCsrfToken;
        /// <summary>
        /// The parsed login redirect; its access and identity tokens are the ones saved.
        /// </summary>
        private AuthorizeResponse _authResponse;

        private readonly IZenbeFenSettingsSetter _zenbeFenSettingsSetter = null;
        private readonly IZenbeFenSettings _zenbeFenSettings = null;
        private readonly ICenovkaTokenUtilities _cenovkaTokenUtilities = null;
        private readonly ICenovkaClusterUtilities _cenovkaClusterUtilities = null;
        private readonly ICenovkaAuthUtilities _cenovkaAuthUtilities = null;
        private readonly IAuditorBatchesHttpClient _auditorBatchesHttpClient = null;
        private readonly IAppEventBusInvoker _appEventBusInvoker = null;
        /// <summary>
        /// Set just before PopFormIfClosingNotAlreadyStartedAsync pops, so later calls on this
        /// instance don't pop a second page.
        /// </summary>
        private bool _pagePopAlreadyStarted = false;

        /// <summary>
        /// If both flags are set, OnAppearing starts login first, which marks a flow as running, so
        /// the logout call returns at its guard and does nothing.
        /// </summary>
        public bool LoginOnAppearing { get; set; } = false;
        public bool LogoutOnAppearing { get; set; } = false;

        /// <summary>
        /// When set, the page stays open after the login redirect is processed, and OnAppearing
        /// doesn't schedule its automatic close.
        /// </summary>
        public bool KeepOpenAfterSuccessfullLogin { get; set; } = false;
        public bool KeepOpenAfterSuccessfullLogout { get; set; } = false;

        /// <summary>
        /// Time the current login or logout flow started; null means no flow is running. Both start
        /// methods return early while it is set. It is cleared on a load failure, on reaching a
        /// redirect and by the two buttons.
        /// </summary>
        private DateTimeOffset? _authFlowWasActived = null;
        /// <summary>
        /// Makes sure OnAppearing schedules the delayed close only once, even if the page appears
        /// several times.
        /// </summary>
        private bool _autoClosingWasActived = false;

        public AuthWebviewPage()
        {
            InitializeComponent();

            // Only the settings service is checked for null, because UpdateUserInfoLabels reads it
            // straight away.
            _zenbeFenSettingsSetter = XAppsServiceLocator.Resolve<IZenbeFenSettingsSetter>();
            _zenbeFenSettings = XAppsServiceLocator.Resolve<IZenbeFenSettings>();
            _cenovkaTokenUtilities = XAppsServiceLocator.Resolve<ICenovkaTokenUtilities>();
            _cenovkaClusterUtilities = XAppsServiceLocator.Resolve<ICenovkaClusterUtilities>();
            _cenovkaAuthUtilities = XAppsServiceLocator.Resolve<ICenovkaAuthUtilities>();
            _auditorBatchesHttpClient = XAppsServiceLocator.Resolve<IAuditorBatchesHttpClient>();
            _appEventBusInvoker = XAppsServiceLocator.Resolve<IAppEventBusInvoker>();

            if (_zenbeFenSettings == null)
                throw new InvalidOperationException("Unable to get _zenbeFenSettings");

            UpdateUserInfoLabels();
        }


        private void UpdateUserInfoLabels()
        {
            var defaultGuestText = Translator.GetText("Guest");

            // With no active username, the translated "Guest" text is shown.
            LbUsername.Text = _zenbeFenSettings.ActiveUsername ?? defaultGuestText;
        }

        protected override async void OnAppearing()
        {
            XAppsLog.DebugMethodEnter();

            UpdateUserInfoLabels();

            // A comparison of nullable DateTimeOffset values is false when either side is null.
            // Both start methods set the timestamp to null, so while a flow runs this test is
            // false and the else branch runs. The first branch runs when no flow has started, or
            // when the flow started later than a timestamp that has been set since.
            if (!_authFlowWasActived.HasValue || _authFlowWasActived > _zenbeFenSettingsSetter.ActiveUserLastUpdateInternalTimestamp)
            {

                base.OnAppearing();

                if (LoginOnAppearing)
                {
                    XAppsLog.DebugStep("StartLoginFlowAsync");
                    StartLoginFlow();
                }

                if (LogoutOnAppearing)
                {
                    XAppsLog.DebugStep("StartLogoutFlowAsync");
                    await StartLogoutFlowAsync();
                }
            }
            else
            {

                // The page closes on its own only if an identity token is stored and the caller
                // didn't ask to keep it open.
                var shouldClose = 
                    !String.IsNullOrWhiteSpace(_zenbeFenSettings.ActiveUserIdentityToken)
                    && !KeepOpenAfterSuccessfullLogin;

                if (shouldClose)
                {
                    // Hides GUI the controls to save GUI space.
                    SlLogin.IsVisible = false;

                    // Another appearing after the close has been scheduled only hides the controls
                    // again.
                    if (_autoClosingWasActived)
                        return;

                    _autoClosingWasActived = true;

                    // Waits 250 ms, then pops on the UI thread through the dispatcher. The
                    // returned task is discarded, so OnAppearing goes on without waiting for it.
                    _ = Task.Delay(250).ContinueWith(t => Dispatcher.Dispatch(async () =>
                    {
                        XAppsLog.DebugStep($"Delayed Close Login Form ");
                        // Closes this window always. 

                        // INFO: PopModalAsync is not available anymore, we use the new API:
                        // Source: https://learn.microsoft.com/en-us/dotnet/maui/platform-integration/appmodel/navigation
                        // PopModalAsync behavior
                        // - Replacing PopModalAsync with PopAsync matches the default behavior of PopModalAsync by animating the pop.
                        if (App.NavigationPage != null)
                            await App.NavigationPage.Navigation.PopAsync(true);
                    }));
                }
                else
                {
                    base.OnAppearing();
                }
            }

            XAppsLog.DebugMethodExit();
        }

        protected override void OnDisappearing()
        {
            XAppsLog.DebugMethodEnter();

            base.OnDisappearing();

            XAppsLog.DebugMethodExit();
        }



        private async void WvLogin_Navigated(object sender, WebNavigatedEventArgs e)
        {
            var wv = (WebView)sender;

            // Logs only the part of the URL before '?' or '#', so the query and fragment, which
            // carry the state and tokens, are not written to the log.
            XAppsLog.DebugStep($"WvLogin_Navigated {e.Result} - {e.Url.Split('?', '#').FirstOrDefault()}");

            //Token to validate response and prevent Cross-site request forgery.
            //This token now is globally stored in variable _currentCsrfToken.

            if (e.Result == WebNavigationResult.Failure)
            {

                var title = Translator.GetText("UnableToLoadLogin");
                var messageText = Translator.GetText("UnableToReachServer");
                var okText = Translator.GetText("Ok");


                // Clearing the flow time lets the login button or a later OnAppearing start a new
                // flow.
                _authFlowWasActived = null;
                
                await DisplayAlert(
                    title,
                    messageText,
                    okText);

                // Shows the login controls again so the user can retry after the alert.
                HideLoginControlsAndInfo(false);
                XAppsLog.DebugStep($"WvLogin_Navigated - HideLoginControlsAndInfo");

            }
            else if (
                e.Url.Contains(_cenovkaClusterUtilities.GetClusterCenovkaLocalAppOidcRedirectForWebView())
                || e.Url.Contains(_cenovkaClusterUtilities.GetClusterCenovkaLocalAppLogoutOidcRedirectForWebView())
            )
            {
                // The WebView reached one of the app's own redirect URLs, so the flow is over and
                // the WebView is hidden.
                WvLogin.IsVisible = false;
                _authFlowWasActived = null;


                if (e.Url.Contains(_cenovkaClusterUtilities.GetClusterCenovkaLocalAppLogoutOidcRedirectForWebView()))
                {
                    XAppsLog.DebugStep($"WvLogin_Navigated - Invoking ProcessLoggedOutState");
                    await ProcessLoggedOutState();
                }
                else
                {
                    // AuthorizeResponse reads the parameters of the redirect URL, such as state
                    // and the tokens.
                    _authResponse = new AuthorizeResponse(e.Url);
                    var state = _authResponse.Values["state"];
                    // The state returned by the server must equal the token sent with this
                    // request, and the identity token must carry its nonce; otherwise the
                    // response is dropped and no tokens are saved.
                    if (state != _currentCsrfToken || !_cenovkaAuthUtilities.IsResponseToLastLogin(state, _authResponse.IdentityToken))
                    {

                        var title = Translator.GetText("UnableToLogin");
                        var messageText = Translator.GetText("CSRFTokenDoesntmatch");
                        var okText = Translator.GetText("Ok");


                        await DisplayAlert(
                            title,
                            messageText,
                            okText);
                        // The WebView is already hidden and the flow cleared, so the user has to
                        // start a new login.
                        return;
                    }

                    // Tokens are saved only after the state and nonce checks pass.
                    _cenovkaTokenUtilities.UpdateCenovkaSettingsFromTokens(_authResponse.AccessToken, _authResponse.IdentityToken);

                    XAppsLog.DebugStep($"WvLogin_Navigated - Invoking ProcessLoggedInState");
                    await ProcessLoggedInState();
                }
            }
        }

        private async Task ProcessLoggedInState()
        {
            Analytics.TrackEvent($"WebView - ProcessLoggedInState");

            // Any exception, for example from the user info request, is reported to Crashes and
            // swallowed. In that case the page is not popped.
            try
            {
                // Ziska aplikacni data
                AppUserInfoDto userInfo = await _auditorBatchesHttpClient.GetAppUserInfoAsync();
                _zenbeFenSettingsSetter.ActiveUsername = userInfo.Username;
                _zenbeFenSettingsSetter.ActiveUserId = userInfo.UserId;
                _zenbeFenSettingsSetter.EnableAutomaticProjectAssignment = userInfo.EnableAutomaticProjectAssignment;


                if (!KeepOpenAfterSuccessfullLogin)
                {
                    await PopFormIfClosingNotAlreadyStartedAsync();
                }
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
            }
        }

        private async Task PopFormIfClosingNotAlreadyStartedAsync()
        {
            // INFO: PopModalAsync is not available anymore, we use the new API:
            // Source: https://learn.microsoft.com/en-us/dotnet/maui/platform-integration/appmodel/navigation
            // PopModalAsync behavior
            // - Replacing PopModalAsync with PopAsync matches the default behavior of PopModalAsync by animating the pop.
            if (!_pagePopAlreadyStarted && ZenbeFen.App.NavigationPage?.Navigation?.NavigationStack?.LastOrDefault() == this)
            {
                XAppsLog.DebugStep($"PageHiding: _pagePopAlreadyStarted = {_pagePopAlreadyStarted}");

                _pagePopAlreadyStarted = true;
                await (App.NavigationPage?.Navigation?.PopAsync() ?? Task.CompletedTask);
            }
        }

        private async Task ProcessLoggedOutState()
        {
            Analytics.TrackEvent($"WebView - ProcessLoggedOutState");

            // Hands null for both tokens to the token utilities, then clears the stored user name
            // and id.
            _cenovkaTokenUtilities.UpdateCenovkaSettingsFromTokens(null, null);

            _zenbeFenSettingsSetter.ActiveUsername = null;
            _zenbeFenSettingsSetter.ActiveUserId = null;
            // Records the logout time that OnAppearing compares a later flow start against.
            _zenbeFenSettingsSetter.ActiveUserLastUpdateInternalTimestamp = DateTimeOffset.Now;

            if (!KeepOpenAfterSuccessfullLogout)
            {
                await PopFormIfClosingNotAlreadyStartedAsync();
            }
        }

        public async Task StartLogoutFlowAsync()
        {
            XAppsLog.DebugStep($"StartLogoutFlow - Starting");

            // A flow is already running, so a second start is ignored.
            if (_authFlowWasActived.HasValue)
                return;

            XAppsLog.DebugStep($"StartLogoutFlow - _authFlowWasActived.HasValue == {_authFlowWasActived.HasValue} ");

            _authFlowWasActived = DateTimeOffset.Now;
            // Nulling the timestamp makes OnAppearing's comparison false while this flow runs.
            _zenbeFenSettingsSetter.ActiveUserLastUpdateInternalTimestamp = null;


            // Collapses a doubled slash when the server base ends with '/': "base/" gives
            // "base//connect/endsession", which becomes "base/connect/endsession".
            var authServerConnectBasicUrl = $"{_cenovkaClusterUtilities.GetAssociatedClusterAuthServer()}/connect/endsession".Replace("//connect", "/connect");


            var authorizeRequest = new RequestUrl($"{authServerConnectBasicUrl}");

            var authorizeRequestParams = new Dictionary<string, string>();

            authorizeRequestParams.Add("id_token_hint", _zenbeFenSettings.ActiveUserIdentityToken);
            authorizeRequestParams.Add("post_logout_redirect_uri", _cenovkaClusterUtilities.GetClusterCenovkaLocalAppLogoutOidcRedirectForWebView());

            // A new GUID is created for each logout and sent as the state.
            _currentCsrfToken = Guid.NewGuid().ToString();
            authorizeRequestParams.Add("state", _currentCsrfToken);

            var parameters = new Parameters(authorizeRequestParams);
            string authorizeUri = authorizeRequest.Create(parameters);


            // Shows a loading placeholder until the real URL is set below.
            WvLogin.Source = new HtmlWebViewSource
            {
                Html = "<h3>Loading ... Please wait..."
            };


            // Shows WebViewUrlResultPanel - the password login. 
            XAppsLog.DebugStep($"StartLogoutFlow - authorizeUri");

            WvLogin.IsVisible = true;

            HideLoginControlsAndInfo(true);
            XAppsLog.DebugStep($"StartLogoutFlow - HideLoginControlsAndInfo");
            // Source: https://learn.microsoft.com/en-us/answers/questions/1205352/xamarin-platform-implementation-not-consistent-in
            await Task.Delay(2000);
            WvLogin.Source = new UrlWebViewSource { Url = authorizeUri };
            XAppsLog.DebugStep($"StartLogoutFlow -  WvLogin.Source = {WvLogin.Source}");

        }


        public void StartLoginFlow()
        {
            if (_authFlowWasActived.HasValue)
                return;

            _authFlowWasActived = DateTimeOffset.Now;
            _zenbeFenSettingsSetter.ActiveUserLastUpdateInternalTimestamp = null;

            var authorizeTuple = _cenovkaAuthUtilities.GetAuthorizeUriForLogin(false);
            var AuthorizeUriLocal = authorizeTuple.authorizeUri;
            // The nonce also serves as the expected state on the login redirect.
            _currentCsrfToken = authorizeTuple.nonce;

            WvLogin.Source = new HtmlWebViewSource
            {
                Html = "<h3>Loading ... Please wait..."
            };

            // Shows WebViewUrlResultPanel - the password login. 
            WvLogin.IsVisible = true;
            HideLoginControlsAndInfo(true);
            WvLogin.Source = new UrlWebViewSource { Url = AuthorizeUriLocal };
        }

        private void HideLoginControlsAndInfo(bool hideControls)
        {
            // Source: https://learn.microsoft.com/en-us/answers/questions/1205352/xamarin-platform-implementation-not-consistent-in
            this.SlLogin.IsVisible = !hideControls;
            this.GrLoginInfo.IsVisible = !hideControls;
        }

       
        /// <summary>
        /// Shared by both buttons: while one handler is running, clicks on either button return at
        /// once.
        /// </summary>
        private bool reentrantLockLoginLogout = false;

        private void LoginAgain_OnClicked(object sender, EventArgs e)
        {
            if (reentrantLockLoginLogout)
                return;

            try
            {
                reentrantLockLoginLogout = true;
                // Clearing the flow time lets StartLoginFlow pass its guard even if an earlier
                // flow was still marked as running.
                _authFlowWasActived = null;
                StartLoginFlow();
            }
            finally
            {
                reentrantLockLoginLogout = false;
            }
        }

        private async void Logout_OnClicked(object sender, EventArgs e)
        {
            if (reentrantLockLoginLogout)
                return;

            try
            {
                reentrantLockLoginLogout = true;
                // Since the logout flow is awaited, including its 2 s delay, the lock stays held
                // until the end-session URL is set.
                _authFlowWasActived = null;
                await StartLogoutFlowAsync();
            }
            finally
            {
                reentrantLockLoginLogout = false;
            }
        }

        private void WvLogin_OnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }
    }
}
