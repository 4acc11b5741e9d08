using System;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.Resources.Strings;
using ZenbeFen.Services;
using ZenbeFen.Views;
using Cenovka.Utilities;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Ingestion.Models;
using mikonboard.shared.xapps;

namespace ZenbeFen
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        public App()
        {
            InitializeComponent();
        }

        private static List<Type> RegisteredAutomapperProfiles = new List<Type>();
        public static void AddProfile(Type profile)
        {
            if (!RegisteredAutomapperProfiles.Contains(profile))
                RegisteredAutomapperProfiles.Add(profile);
        }

        public static NavigationPage NavigationPage { get;private set; }
        private static RootPage RootPage { get; set; }
        public static bool IsLoggedIn { get; set; }
        public static Guid? InstallationId { get; set; }

        public static bool MenuIsPresented
        {
            get => RootPage?.IsPresented == true;
            set
            {
                if (RootPage != null)
                    RootPage.IsPresented = value;
            }
        }

        protected override async void OnStart()
        {
            DesignInternals.InDesignMode = false;
            EnsureRootPage();

#if ANDROID
            AppCenter.Start("android={Your Android App secret here};uwp={Your UWP App secret here};ios={Your iOS App secret here}",
                typeof(Analytics), typeof(Crashes));
#elif __IOS__
                AppCenter.Start("android={Your Android App secret here};uwp={Your UWP App secret here};ios={Your iOS App secret here}",
                typeof(Analytics), typeof(Crashes));
#endif
            InstallationId = await AppCenter.GetInstallIdAsync();
        }

        private void EnsureRootPage()
        {
            if (NavigationPage == null)
            {
                AppCenterLog.Info("App", "Create NavigationPage");
                XAppsServiceLocator.Log.Info("App() - Create NavigationPage");
                var menuPage = new MenuPage();
                NavigationPage = new NavigationPage(new ProjectOverviewPage());
                if (XFormsBuildProperties.Current.NavBarBackgroundColor != null)
                    NavigationPage.BarBackgroundColor = XFormsBuildProperties.Current.NavBarBackgroundColor;
                if (XFormsBuildProperties.Current.NavBarTextColor != null)
                    NavigationPage.BarTextColor = XFormsBuildProperties.Current.NavBarTextColor;
                NavigationPage.Title = " CENOVKA PAGE TITLE ";

                RootPage = new RootPage
                {
                    Title = " ROOT PAGE TITLE ",
                    Flyout = menuPage,
                    Detail = NavigationPage,
                };
                MainPage = RootPage;
            }
            else
            {
                AppCenterLog.Info("App", "NavigationPage already existed");
                XAppsServiceLocator.Log.Info("App() - NavigationPage already existed");
            }
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            EnsureRootPage();
            return base.CreateWindow(activationState);
        }

        protected override void OnSleep()
        {
            XAppsServiceLocator.Log.Info("App() - OnSleep");
        }

        protected override void OnResume()
        {
            XAppsServiceLocator.Log.Info("App() - OnResume");
            EnsureRootPage();
        }
    }
}
