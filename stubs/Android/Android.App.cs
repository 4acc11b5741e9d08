// Stand-in for the Android API (Android.App), written from the app's callers:
// MainApplication ([Android.App.Application]), BackPress (Activity.FinishAndRemoveTask) and
// WebAuthenticationCallbackActivity ([Activity], [IntentFilter], OnCreate, OnResume, Intent),
// MainActivity (OnKeyDown, OnBackPressedDispatcher) and ForceKeyboardDismissOrOpenService (CurrentFocus).
// There is deliberately no Android.App.Application class: files that import Android.App next to
// MAUI would then find two `Application`s.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Activity;

namespace Android.App
{
    /// <summary>An activity: a screen the system creates, starts with an intent and resumes.</summary>
    public class Activity : Context
    {
        /// <summary>The intent that started this activity (its <see cref="Intent.Data"/> carries the address).</summary>
        public Intent? Intent { get; set; }

        public OnBackPressedDispatcher OnBackPressedDispatcher { get; } = new OnBackPressedDispatcher();

        /// <summary>The view that has the focus; a device without a focused view answers null.</summary>
        public View? CurrentFocus { get; set; }

        protected virtual void OnCreate(Bundle? savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>A key the activity does not handle is not consumed.</summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent? e) => false;

        /// <summary>Finishes the activity and removes its task; with no task list here, there is nothing to remove.</summary>
        public void FinishAndRemoveTask()
        {
        }
    }

    /// <summary>Marks the application class (<c>[Android.App.Application]</c>).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    /// <summary>Declares an activity in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Label { get; set; }

        public bool Exported { get; set; }

        public bool MainLauncher { get; set; }
    }

    /// <summary>Declares which intents start the activity it is placed on.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        /// <summary>The constructor's actions, kept so the filter can be matched.</summary>
        public string[] Actions { get; }

        public string[]? Categories { get; set; }

        public string[]? DataSchemes { get; set; }

        public string? DataHost { get; set; }
    }
}
