// Stand-in for the Android-only part of .NET MAUI (Microsoft.Maui.Authentication
// .WebAuthenticatorCallbackActivity and Microsoft.Maui.ApplicationModel.Platform.OnResume),
// written from the app's callers: WebAuthenticationCallbackActivity (derives from it, overrides
// OnCreate(Bundle?) and OnResume(), calls `Platform.OnResume(null)` through an alias) and
// ForceKeyboardDismissOrOpenService (Platform.CurrentActivity).
// On Android this base hands the callback address back to a pending WebAuthenticator
// .AuthenticateAsync; here the one who plays the browser does that, so it is a plain activity.
using Android.App;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui.Authentication
{
    /// <summary>The activity the browser's redirect to the app's callback scheme starts.</summary>
    public class WebAuthenticatorCallbackActivity : Activity
    {
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>Adds Android's <c>Platform.OnResume(Activity?)</c> to the net10.0 <see cref="Platform"/>.</summary>
    public static class AndroidPlatformExtensions
    {
        extension(Platform)
        {
            /// <summary>
            /// Tells Essentials an activity resumed. On Android this lets a sign-in the user walked
            /// away from end; here the browser's part finishes or fails it, so there is nothing to do.
            /// </summary>
            public static void OnResume(Activity? activity)
            {
            }

            /// <summary>The activity shown now: the one that hosts the app's window.</summary>
            public static Activity? CurrentActivity => MauiAppCompatActivity.Current;
        }
    }
}
