/*
 * Drives a logout flow through an external page. StartAuthtFlowAsync requests a logout authorize
 * URI, token and callback URL (passing true), stores the token, subscribes to UserTokenChanged and
 * opens the page through the login extension. When the token changes, CompleteFlowAsync
 * unsubscribes, shows a completion message and requests the page to close. It makes no HTTP call
 * and loads no user data. Errors while starting are sent to App Center Crashes and shown as
 * messages.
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
    public class LogoutExtensionViewModel : AuthFlowViewModelBase
    {
        private readonly ICenovkaClusterUtilities _cenovkaClusterUtilities;
        private readonly ICenovkaAuthUtilities _cenovkaAuthUtilities;
        private readonly IZenbeFenSettingsSetter _zenbeFenSettingsSetter;
        private readonly IAuditorBatchesHttpClient _auditorBatchesHttpClient;
        private readonly ILoginExtension _authBrowserExtension;

		/// <summary>
		/// Never cleared in this class; once a start has stored a non-blank value, later starts on
		/// this instance stop with an error.
		/// </summary>
		private string __lastLogoutOperationCsfrToken = null;
		private IAppEventBus _appEventBus;

		public LogoutExtensionViewModel(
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
			_authBrowserExtension = loginExtension;
			_appEventBus = appEventBus;
		}

		public override Task CompleteFlowAsync()
        {
			// Unsubscribing here means only the first token change after a start completes the
			// flow.
			_appEventBus.UserTokenChanged -= AppEventBus_UserChanged;
			SetStatusMessageAndClearErrors("Logout completed...", false);

			RaiseRequestClosingPage();
            // No asynchronous work is done, so an already completed task is returned.
            return Task.FromResult(0);
		}

		/// <summary>
		/// Runs completion when the bus reports a token change; the bus cannot await this async
		/// void handler.
		/// </summary>
		private async void AppEventBus_UserChanged(object sender, EventArgs e)
		{
			await CompleteFlowAsync();
		}

		public override async Task StartAuthtFlowAsync()
        {
			SetStatusMessageAndClearErrors("Starting logout authentication flow...");

			// Starting is allowed only while no token is stored.
			if (!string.IsNullOrWhiteSpace(__lastLogoutOperationCsfrToken))
			{
				Crashes.TrackError(new InvalidDomainOperationException("Token still active - unable to continue"));
				SetErrorMessageAndClearIsBusy("Already exisitng CSRF Token", "Internal error (Already exisitng CSRF Token) - please close and reopen page");
                return;
            }

			try
			{
                (string uri, string token, string callbackUrl) = _cenovkaAuthUtilities.GetAuthorizeUriForLogout(true);

				// Kept before the page is opened, so a failure while opening still blocks a later
				// start on this instance.
				__lastLogoutOperationCsfrToken = token;

				SetStatusMessageAndClearErrors("Initializing logout extension...");

				SetStatusMessageAndClearErrors("Opening logout page...");
				// Removing before adding keeps at most one copy of this handler on the bus.
				_appEventBus.UserTokenChanged -= AppEventBus_UserChanged;
				_appEventBus.UserTokenChanged += AppEventBus_UserChanged;

				// Only the start of opening is awaited; the flow ends when the bus raises
				// UserTokenChanged.
				await _authBrowserExtension.BeginOpenPageAsync(uri, callbackUrl);

				SetStatusMessageAndClearErrors("Logout page opened - waiting for token...", false);
			}
			catch (Exception exc)
			{
				Crashes.TrackError(exc);
				SetErrorMessageAndClearIsBusy("Unfortunately, we are not able to invoke logout process. Please restart the application. If the problem continues, please contact your supervisor.", exc.GetFullMessage());
				return;
			}
		}
	}
}
