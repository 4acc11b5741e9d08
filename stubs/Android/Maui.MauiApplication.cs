// Stand-in for the Android-only part of .NET MAUI (Microsoft.Maui.MauiApplication), written from
// the app's callers: MainApplication (the (IntPtr, JniHandleOwnership) constructor and
// `protected override MauiApp CreateMauiApp()`). As on Android, OnCreate builds the app from
// CreateMauiApp(), keeps its services and becomes IPlatformApplication.Current.
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiApplication : global::Android.Content.Context, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership)
        {
            Current = this;
        }

        /// <summary>The running application (set when it is created).</summary>
        public static MauiApplication Current { get; private set; }

        /// <summary>The app's services, from the MauiApp that CreateMauiApp() built (set by OnCreate).</summary>
        public IServiceProvider Services { get; protected set; }

        /// <summary>The app's MAUI application (set by OnCreate).</summary>
        public IApplication Application { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        /// <summary>Called once when the application starts: builds the app and makes it the current platform application.</summary>
        public virtual void OnCreate()
        {
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
        }
    }
}
