using Android.App;
using Android.OS;
using Android.Views;
using Cenovka.Utilities;
using ZenbeFen.Platforms.Android;
using ZenbeFen.Utilities;

namespace ZenbeFen
{
    /// <summary>
    /// Hosts the app's window. The back key goes to <see cref="BackPress"/>; a hardware key goes to
    /// the shown page when it handles keys, and an unhandled scanner key is raised on the device
    /// event bus.
    /// </summary>
    [Activity(Label = "Cenovka", MainLauncher = true, Exported = true)]
    public class MainActivity : MauiAppCompatActivity
    {
        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            OnBackPressedDispatcher.AddCallback(new BackPress(this));
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent? e)
        {
            if (e != null && ShownPage() is IOnPageKeyDown page && page.OnPageKeyDown(keyCode, e))
                return true;

            if (e != null && ScanCodeHelper.IsActivateEanScannerCode(e.ScanCode))
            {
                IPlatformApplication.Current?.Services.GetService<IDeviceEventBus>()?.RaiseScannerButtonPressed();
                return true;
            }

            return base.OnKeyDown(keyCode, e);
        }

        private static Page? ShownPage()
        {
            var page = Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Page;
            if (page?.Navigation.ModalStack.LastOrDefault() is { } modal)
                page = modal;
            if (page is FlyoutPage flyoutPage)
                page = flyoutPage.Detail;
            if (page is NavigationPage navigationPage)
                page = navigationPage.CurrentPage;
            return page;
        }
    }
}
