/*
 * Adds alert helpers to MAUI pages that vibrate the device first and then show the alert. A
 * vibration failure is reported to App Center Crashes and never stops the dialog. Unsupported
 * hardware is reported separately from other errors.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;
using Microsoft.AppCenter.Crashes;

namespace Cenovka.Utilities;

public static class ContentPageExtension
{
    /// <summary>
    /// Returns true when the accept button is chosen and false for cancel, as DisplayAlert does.
    /// </summary>
    public static async Task<bool> DisplayAlertAndVibrate(this ContentPage page, string title, string message, string accept, string cancel)
    {
        try
        {
            Vibration.Vibrate();
        }
        catch (FeatureNotSupportedException ex)
        {
            Crashes.TrackError(new InvalidOperationException("This device doesn't support vibration", ex));
        }
        catch (Exception ex)
        {
            Crashes.TrackError(new InvalidOperationException("Device vibration unexpectedly failed", ex));
        }

        var dialog = await page.DisplayAlert(title, message, accept, cancel);
        return dialog;
    }


    /// <summary>
    /// Single-button variant with nothing to return, using the same vibration handling as the
    /// two-button overload.
    /// </summary>
    public static async Task DisplayAlertAndVibrate(this ContentPage page, string title, string message, string accept)
    {
        try
        {
            Vibration.Vibrate();
        }
        catch (FeatureNotSupportedException ex)
        {
            Crashes.TrackError(new InvalidOperationException("This device doesn't support vibration", ex));
        }
        catch (Exception ex)
        {
            Crashes.TrackError(new InvalidOperationException("Device vibration unexpectedly failed", ex));
        }

        await page.DisplayAlert(title, message, accept);
    }
}
