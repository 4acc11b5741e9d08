/*
 * Drives a login flow through an external page. StartAuthtFlowAsync gets an authorize URI, a token
 * and a callback URL from the auth utilities (passing true). It then keeps the token, subscribes
 * to the event bus's UserTokenChanged and opens the page through the login extension. When that
 * event fires, CompleteFlowAsync unsubscribes, fetches the app user info over HTTP, stores the
 * username, user id and automatic project assignment setting, and asks for the page to close.
 * Failures are reported to App Center Crashes and shown as error messages.
 */
using System;
using System.Threading.Tasks;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Utilities;
using ZenbeFen;
using ZenbeFen.Services;
using dalvetec.shared.xapps;
using Microsoft.AppCenter.Crashes;

namespace Cenovka.ViewModels
{
    public class LoginExtensionViewModel : AuthFlowViewModelBase
    {
        private readonly ICenovkaClusterUtilities _cenovkaClusterUtilities;
        private readonly ICenovkaAuthUtilities _cenovkaAuthUtilities;
        private readonly IZenbeFenSettingsSetter _zenbeFenSettingsSetter;
        private readonly IAuditorBatchesHttpClient _auditorBatchesHttpClient;
		private readonly ILoginExtension _loginExtension;
		private readonly IAppEventBus _appEventBus;

		public LoginExtensionViewModel(
            ICenovkaClusterUtilities cenovkaClusterUtilities,
            ICenovkaAuthUtilities cenovkaAuthUtilities,
            IZenbeFenSettingsSetter zenbeFenSettingsSetter,
            IAuditorBatchesHttpClient auditorBatchesHttpClient,
            ILoginExtension loginExtension,
			IAppEventBus appEventBus
        )
        {
            _cenovkaClusterUtilities = cenovkaClusterUtilities;
            _cenovkaAuthUtilities = cenovkaAuthUtilities;
            _zenbeFenSettingsSetter = zenbeFenSettingsSetter;
            _auditorBatchesHttpClient = auditorBatchesHttpClient;
			_loginExtension = loginExtension;
			_appEventBus = appEventBus;
		}

		/// <summary>
		/// Set when a flow starts and never reset in this class, so any non-blank value makes later
		/// starts on the same instance stop with an error.
		/// </summary>
		private string __lastLoginOperationCsfrToken = null;

		public override async Task CompleteFlowAsync()
        {
			// Unsubscribing first means further token changes no longer reach this instance once
			// completion has begun.
			_appEventBus.UserTokenChanged -= AppEventBus_UserChanged;
			SetStatusMessageAndClearErrors("Getting user information...");
            try
            {
                AppUserInfoDto userInfo = await _auditorBatchesHttpClient.GetAppUserInfoAsync();
                _zenbeFenSettingsSetter.ActiveUsername = userInfo.Username;
                _zenbeFenSettingsSetter.ActiveUserId = userInfo.UserId;
                _zenbeFenSettingsSetter.EnableAutomaticProjectAssignment = userInfo.EnableAutomaticProjectAssignment;
                SetStatusMessageAndClearErrors("User information loaded...", false);

                // Closing is requested only after the settings are stored; on failure the page
                // stays open and shows the error.
                RaiseRequestClosingPage();
            }
            catch (Exception exc)
            {
                Crashes.TrackError(exc);
                SetErrorMessageAndClearIsBusy("Unfortunately, auth flow completion failed.", exc.GetFullMessage());
				return;
			}
		}

		public override async Task StartAuthtFlowAsync()
        {
			SetStatusMessageAndClearErrors("Starting login authentication flow...");

			// Only a null or blank token lets the flow start.
			if (!string.IsNullOrWhiteSpace(__lastLoginOperationCsfrToken))
			{
				Crashes.TrackError(new InvalidDomainOperationException("Token still active - unable to continue"));
				SetErrorMessageAndClearIsBusy("Already exisitng CSRF Token", "Internal error (Already exisitng CSRF Token) - please close and reopen page");
				return;
			}

			try
			{
                (string uri, string token, string callbackUrl) = _cenovkaAuthUtilities.GetAuthorizeUriForLogin(true);

				// Stored before the page opens, so even if opening throws, this instance refuses a
				// second start.
				__lastLoginOperationCsfrToken = token;

				SetStatusMessageAndClearErrors("Initializing login extension...");

				SetStatusMessageAndClearErrors("Opening login page...");

				// Removing before adding keeps at most one copy of this handler on the bus.
				_appEventBus.UserTokenChanged -= AppEventBus_UserChanged;
				_appEventBus.UserTokenChanged += AppEventBus_UserChanged;

				// Only the opening of the page is awaited; the flow finishes later, when the bus
				// raises UserTokenChanged.
				await _loginExtension.BeginOpenPageAsync(uri, callbackUrl);

				SetStatusMessageAndClearErrors("Login page opened - waiting for token...", false);
			}
			catch (Exception exc)
			{
				Crashes.TrackError(exc);
				SetErrorMessageAndClearIsBusy("Unfortunatelly, we are not able to invoke login process. Please restart the application. If the problem continues, please contact your supervisor.", exc.GetFullMessage());
				return;
			}
		}

		/// <summary>
		/// Async void event handler: the bus cannot await it, and it runs completion each time it
		/// is still subscribed when the token changes.
		/// </summary>
		private async void AppEventBus_UserChanged(object sender, EventArgs e)
		{
			await CompleteFlowAsync();
		}
	}
}
