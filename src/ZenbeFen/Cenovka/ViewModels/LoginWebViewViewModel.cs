/*
 * Drives a login flow through a page, with the same steps as LoginExtensionViewModel but
 * requesting the authorize URI with false instead of true. Starting stores the returned token,
 * subscribes to UserTokenChanged and opens the page through the login extension. The token change
 * then triggers CompleteFlowAsync. That method unsubscribes, loads the app user info over HTTP,
 * writes the username, user id and automatic project assignment setting, and requests the page to
 * close. Errors go to App Center Crashes and are shown as messages.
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
    public class LoginWebViewViewModel : AuthFlowViewModelBase
    {
        private readonly ICenovkaClusterUtilities _cenovkaClusterUtilities;
        private readonly ICenovkaAuthUtilities _cenovkaAuthUtilities;
        private readonly IZenbeFenSettingsSetter _zenbeFenSettingsSetter;
        private readonly IAuditorBatchesHttpClient _auditorBatchesHttpClient;
		private readonly ILoginExtension _loginExtension;
		private readonly IAppEventBus _appEventBus;

		public LoginWebViewViewModel(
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
		/// Non-blank once any start has run, and never cleared here, so it blocks every later start
		/// on this instance.
		/// </summary>
		private string __lastLoginOperationCsfrToken = null;

		public override async Task CompleteFlowAsync()
        {
			// Detaching the handler first stops repeated token changes from running completion
			// again.
			_appEventBus.UserTokenChanged -= AppEventBus_UserChanged;
			SetStatusMessageAndClearErrors("Getting user information...");
            try
            {
                AppUserInfoDto userInfo = await _auditorBatchesHttpClient.GetAppUserInfoAsync();
                _zenbeFenSettingsSetter.ActiveUsername = userInfo.Username;
                _zenbeFenSettingsSetter.ActiveUserId = userInfo.UserId;
                _zenbeFenSettingsSetter.EnableAutomaticProjectAssignment = userInfo.EnableAutomaticProjectAssignment;
                SetStatusMessageAndClearErrors("User information loaded...", false);

                // Reached only when user info was loaded and stored; an exception skips the close
                // and shows an error instead.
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

			// A null or blank token is the only state that allows a start.
			if (!string.IsNullOrWhiteSpace(__lastLoginOperationCsfrToken))
			{
				Crashes.TrackError(new InvalidDomainOperationException("Token still active - unable to continue"));
				SetErrorMessageAndClearIsBusy("Already exisitng CSRF Token", "Internal error (Already exisitng CSRF Token) - please close and reopen page");
				return;
			}

			try
			{
                (string uri, string token, string callbackUrl) = _cenovkaAuthUtilities.GetAuthorizeUriForLogin(false);

				// Saved before the page is opened, so a failure while opening still leaves this
				// instance unable to restart.
				__lastLoginOperationCsfrToken = token;

				SetStatusMessageAndClearErrors("Initializing login extension...");

				SetStatusMessageAndClearErrors("Opening login page...");

				// The removal makes the addition idempotent, leaving a single subscription of this
				// handler.
				_appEventBus.UserTokenChanged -= AppEventBus_UserChanged;
				_appEventBus.UserTokenChanged += AppEventBus_UserChanged;

				// The await covers only beginning to open the page; completion arrives through the
				// event bus.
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
		/// Invoked by the bus on a token change; being async void, it is not awaited by the bus.
		/// </summary>
		private async void AppEventBus_UserChanged(object sender, EventArgs e)
		{
			await CompleteFlowAsync();
		}
	}
}
