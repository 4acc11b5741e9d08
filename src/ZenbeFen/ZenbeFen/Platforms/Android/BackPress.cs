/*
 * Handles the Android back button for a MAUI app whose main page is a flyout. If the root
 * navigation has no pushed or modal pages, it closes an open flyout, pops the detail page's stack,
 * or asks whether to quit. Otherwise it pops the top modal page before any pushed page.
 */
using Android.App;
using Android.OS;
using AndroidX.Activity;
using Cenovka.Utilities;
using ZenbeFen.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using System;
using System.Linq;

namespace ZenbeFen.Platforms.Android
{
    public class BackPress : OnBackPressedCallback
    {
        private readonly Activity activity;

        /// <summary>
        /// Passing true to the base constructor enables the callback from the start.
        /// </summary>
        public BackPress(Activity activity) : base(true)
        {
            this.activity = activity;
        }

        public override async void HandleOnBackPressed()
        {

            if (Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation is { } navigation &&
                        navigation.NavigationStack.Count <= 1 && navigation.ModalStack.Count <= 0)
            {
                if (Microsoft.Maui.Controls.Application.Current?.MainPage is not FlyoutPage mainPage) return;

                var contentPage = mainPage.Detail;

                // For example, a detail stack of one page with the flyout closed gives false,
                // which shows the quit prompt.
                bool canDoBack = contentPage.Navigation.NavigationStack.Count > 1 || mainPage.IsPresented;

                if (!canDoBack)
                {

                    var result = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(null,
                        Translator.GetText("CloseApp"), Translator.GetText("Yes"),
                        Translator.GetText("No")); if (result)
                    {
                        activity.FinishAndRemoveTask();
                        // After the task is finished, the current process is killed outright.
                        Process.KillProcess(Process.MyPid());
                    }
                }
                else if (mainPage.IsPresented)
                {
                    mainPage.IsPresented = false;
                }
                else
                {
                    await contentPage.Navigation.PopAsync();
                }
            }
            else if (Microsoft.Maui.Controls.Application.Current?.MainPage?.Navigation is { } nav)
            {
                // A modal stack of one or more pages is popped first, so a modal is dismissed
                // before the pages beneath it.
                if (nav.ModalStack.Count > 0)
                    await nav.PopModalAsync();
                else
                    await nav.PopAsync();
            }
        }
    }
}
