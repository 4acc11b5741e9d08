/*
 * Backs the side menu: each command navigates through App.NavigationPage and then closes the menu
 * by setting App.MenuIsPresented to false. Login, synchronization and request-work first try to
 * associate a cluster; if that fails they push one shared ClusterChoicePage, and when that page
 * disappears its handler checks again and, if a cluster is now set, opens the login flow. Logout,
 * synchronization and request-work require a logged-in user and otherwise only raise
 * UserLoggedOutWarning for the view to handle. Login and logout both end in OpenAuthActionPage,
 * which resolves the matching auth view model and pushes a page bound to it. ClusterName is
 * re-raised whenever the cluster utilities report a changed association.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Cenovka.Utilities;
using ZenbeFen;
using ZenbeFen.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Controls;
using Autofac;
using dalvetec.shared.xapps;
using ZenbeFen.Services;
using Autofac.Core;
using CommunityToolkit.Maui.Core.Extensions;


namespace Cenovka.ViewModels
{
    public class MenuPageViewModel : ViewModelBase
    {
        readonly ICenovkaClusterUtilities _cenovkaClusterUtilities;
        readonly IZenbeFenSettings _zenbeFenSettings;
        readonly ILoginExtension _loginExtension;
        readonly ICenovkaAuthUtilities _cenovkaAuthUtilities;
        readonly IViewModelResolver _viewModelResolver;

        /// <summary>
        /// Non-null while a cluster choice page opened from the menu is pending, so repeated taps
        /// close the menu but never push a second copy; the Disappearing handler sets it back to
        /// null.
        /// </summary>
        ClusterChoicePage _clusterChoicePageLogin;
        ClusterChoicePage _clusterChoicePageLogout;

        public ICommand GoSynchronizationCommand { get; set; }
        public ICommand GoLoginCommand { get; set; }
        public ICommand GoOverviewCommand { get; set; }
        public ICommand GoLogoutCommand { get; set; }
        public ICommand GoToSupervisorModeCommand { get; set; }
        public ICommand GoToRequestWorkCommand { get; set; }

        /// <summary>
        /// Raised only when settings report no logged-in user; nothing is navigated in that case
        /// and the menu is left open.
        /// </summary>
        public event EventHandler UserLoggedOutWarning;
        public void RaiseUserLoggedOutWarning()
        {
            UserLoggedOutWarning?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// appSession is used only for the version text; the subscription to
        /// AssociatedClusterChanged keeps ClusterName current without polling.
        /// </summary>
        public MenuPageViewModel(IZenbeFenSession appSession, ICenovkaClusterUtilities cenovkaClusterUtilities, IZenbeFenSettings zenbeFenSettings, Cenovka.Utilities.ICenovkaAuthUtilities cenovkaAuthUtilities, IViewModelResolver viewModelResolver, ILoginExtension loginExtension)
        {
            _cenovkaClusterUtilities = cenovkaClusterUtilities;
            _zenbeFenSettings = zenbeFenSettings;
            _cenovkaAuthUtilities = cenovkaAuthUtilities;
            _viewModelResolver = viewModelResolver;
            _loginExtension = loginExtension;

            GoOverviewCommand = new AsyncCommand(GoOverview);
            GoLoginCommand = new AsyncCommand(GoLogin);
            GoSynchronizationCommand = new AsyncCommand(GoSynchronization);
            GoLogoutCommand = new AsyncCommand(GoLogout);
            // A plain Command is used here because GoToSupervisorMode takes only the parameter and
            // is async void, unlike the AsyncCommand handlers.
            GoToSupervisorModeCommand = new Command(GoToSupervisorMode);
            GoToRequestWorkCommand = new AsyncCommand(GoRequestWork);

            // Built once here, so later changes to appSession.Version are not shown.
            VersionText = "V: " + appSession.Version;
            cenovkaClusterUtilities.AssociatedClusterChanged += CenovkaClusterUtilities_AssociatedClusterChanged;
        }

        void CenovkaClusterUtilities_AssociatedClusterChanged(object sender, EventArgs e)
        {
            RefreshInfoTexts();
        }

        async void GoToSupervisorMode(object obj)
        {
            // Without a navigation page, nothing happens and the menu stays open.
            if (App.NavigationPage == null) return;
            // Popping to root first leaves the supervisor page directly above the root page rather
            // than above whatever was open.
            await App.NavigationPage.Navigation.PopToRootAsync();
            await App.NavigationPage.Navigation.PushAsync(new SupervisorModePage());
            App.MenuIsPresented = false;
        }

        /// <summary>
        /// Only ClusterName is re-raised; VersionText is fixed at construction.
        /// </summary>
        public void RefreshInfoTexts()
        {
            RaisePropertyChangedByName(nameof(ClusterName));
        }

        public string VersionText { get; }

        public string ClusterName
        {
            get
            {
                // WasAssociated is checked first so GetVerifiedAssociateCenovkaCluster is called
                // only when a cluster exists; with none the result is "Cluster: Not chosen".
                var clusterNameOrNotChosen = !_cenovkaClusterUtilities.WasAssociated ? "Not chosen" : _cenovkaClusterUtilities.GetVerifiedAssociateCenovkaCluster().Name;
                return 
                    "Cluster: " + clusterNameOrNotChosen;
            }
        }

        async Task GoOverview(object obj, System.Threading.CancellationToken cancellationToken)
        {
            if (App.NavigationPage == null) return;
            await App.NavigationPage.Navigation.PopToRootAsync();
            App.MenuIsPresented = false;
        }

        async Task GoLogin(object obj, System.Threading.CancellationToken cancellationToken)
        {
            if (App.NavigationPage == null) return;
            // A false result means no cluster could be associated from available data, so the user
            // has to choose one.
            if (!await _cenovkaClusterUtilities.CheckAndAssociateClusterIfDataAvailableAsync())
            {
                if (_clusterChoicePageLogin == null)
                {
                    _clusterChoicePageLogin = new ClusterChoicePage();
                    // Subscribed before the push so that leaving the choice page resumes the login
                    // flow.
                    _clusterChoicePageLogin.Disappearing += ClusterChoicePageLogin_Disappearing;
                    await App.NavigationPage.Navigation.PopToRootAsync();
                    await App.NavigationPage.Navigation.PushAsync(_clusterChoicePageLogin);
                }
                App.MenuIsPresented = false;

            }
            else
            {
                // A cluster is already known, so the auth page opens on top of the current stack
                // without popping to root.
                await OpenLoginPageOrBrowserExtension();
            }
        }

        enum UserAuthActions
        {
            LoginOnAppearing,
            LogoutOnAppearing
        }

        async Task OpenAuthActionPage(UserAuthActions userAuthAction)
        {
            bool useLoginExtension = true;

            if (App.NavigationPage == null) return;
            if (useLoginExtension)
            {
                // The default arm throws for any value outside the two defined members, for
                // example an integer cast to the enum.
                AuthFlowViewModelBase vm = userAuthAction switch
                {
                    UserAuthActions.LoginOnAppearing => _viewModelResolver.Resolve<LoginExtensionViewModel>(),
                    UserAuthActions.LogoutOnAppearing => _viewModelResolver.Resolve<LogoutExtensionViewModel>(),
                    _ => throw new InvalidOperationException($"Argument out of range {nameof(userAuthAction)} = {userAuthAction}")
                };
                var page = new AuthBrowserExtensionPage()
                {
                    BindingContext = vm,
                };

                // Pushed over the current page; the menu is closed only after the push completes.
                await App.NavigationPage.Navigation.PushAsync(page);
            }
            else
            {
                Analytics.TrackEvent("Webview login - Opening AuthWebviewPage",
                    new Dictionary<string, string>() { { "authaction", userAuthAction.ToString() } });
                var isLoggingIn = userAuthAction == UserAuthActions.LoginOnAppearing;
                var isLoggingOut = userAuthAction == UserAuthActions.LogoutOnAppearing;
                await App.NavigationPage.Navigation.PushAsync(new AuthWebviewPage() { LoginOnAppearing = isLoggingIn, LogoutOnAppearing = isLoggingOut });
            }

            App.MenuIsPresented = false;
        }

        async Task OpenLoginPageOrBrowserExtension()
        {
            await OpenAuthActionPage(UserAuthActions.LoginOnAppearing);
        }

        async Task OpenLogoutPageOrBrowserExtension()
        {
            await OpenAuthActionPage(UserAuthActions.LogoutOnAppearing);
        }

        /// <summary>
        /// Unsubscribing and clearing the field first lets the next command create a fresh choice
        /// page and keeps this handler from running twice for the same page.
        /// </summary>
        async void ClusterChoicePageLogin_Disappearing(object sender, EventArgs e)
        {
            if (_clusterChoicePageLogin != null)
            {
                _clusterChoicePageLogin.Disappearing -= ClusterChoicePageLogin_Disappearing;
                _clusterChoicePageLogin = null;

                // Waits 50 ms after the page leaves before the association check and any further
                // push.
                await Task.Delay(50);

                // If the user left without choosing a cluster, the check fails again and nothing
                // opens.
                if (await _cenovkaClusterUtilities.CheckAndAssociateClusterIfDataAvailableAsync())
                {
                    await OpenLoginPageOrBrowserExtension();
                }
            }
        }

        async void ClusterChoicePageLogout_Disappearing(object sender, EventArgs e)
        {
            if (_clusterChoicePageLogout != null)
            {
                _clusterChoicePageLogout.Disappearing -= ClusterChoicePageLogout_Disappearing;
                _clusterChoicePageLogout = null;

                await Task.Delay(50);

                if (await _cenovkaClusterUtilities.CheckAndAssociateClusterIfDataAvailableAsync())
                {
                    await OpenLogoutPageOrBrowserExtension();
                }
            }
        }

        /// <summary>
        /// The navigation page is not checked here; OpenAuthActionPage returns early when it is
        /// null.
        /// </summary>
        async Task GoLogout(object obj, System.Threading.CancellationToken cancellationToken)
        {
            if (!_zenbeFenSettings.IsLoggedIn)
            {
                RaiseUserLoggedOutWarning();
                return;
            }
            var clusterIsAssociated = await _cenovkaClusterUtilities.CheckAndAssociateClusterIfDataAvailableAsync();
            // Unlike login, a missing cluster does not show the choice page; the menu just closes.
            if (!clusterIsAssociated)
            {
                App.MenuIsPresented = false;
                return;
            }
            await OpenLogoutPageOrBrowserExtension();
        }

        /// <summary>
        /// Same gating as GoRequestWork: navigation page, login, then cluster association.
        /// </summary>
        async Task GoSynchronization(object obj, System.Threading.CancellationToken cancellationToken)
        {
            if (App.NavigationPage == null) return;
            if (!_zenbeFenSettings.IsLoggedIn)
            {
                RaiseUserLoggedOutWarning();
                return;
            }
            if (!await _cenovkaClusterUtilities.CheckAndAssociateClusterIfDataAvailableAsync())
            {
                if (_clusterChoicePageLogin == null)
                {
                    _clusterChoicePageLogin = new ClusterChoicePage();
                    _clusterChoicePageLogin.Disappearing += ClusterChoicePageLogin_Disappearing;
                    await App.NavigationPage.Navigation.PopToRootAsync();
                    await App.NavigationPage.Navigation.PushAsync(_clusterChoicePageLogin);
                }
                App.MenuIsPresented = false;

            }
            else
            {
                // The synchronization page is pushed over the current page, not over the root.
                await App.NavigationPage.Navigation.PushAsync(new SynchronizationPage());
                App.MenuIsPresented = false;
            }
        }

        /// <summary>
        /// If no cluster is associated, the choice page's handler continues to the login flow, not
        /// to the request-work page.
        /// </summary>
        async Task GoRequestWork(object obj, System.Threading.CancellationToken cancellationToken)
        {
            if (App.NavigationPage == null) return;
            if (!_zenbeFenSettings.IsLoggedIn)
            {
                RaiseUserLoggedOutWarning();
                return;
            }
            if (!await _cenovkaClusterUtilities.CheckAndAssociateClusterIfDataAvailableAsync())
            {
                if (_clusterChoicePageLogin == null)
                {
                    _clusterChoicePageLogin = new ClusterChoicePage();
                    _clusterChoicePageLogin.Disappearing += ClusterChoicePageLogin_Disappearing;
                    await App.NavigationPage.Navigation.PopToRootAsync();
                    await App.NavigationPage.Navigation.PushAsync(_clusterChoicePageLogin);
                }
                App.MenuIsPresented = false;

            }
            else
            {
                // The request-work page is pushed over the current page, not over the root.
                await App.NavigationPage.Navigation.PushAsync(new RequestWorkPage());
                App.MenuIsPresented = false;
            }
        }
    }
}
