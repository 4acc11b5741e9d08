/*
 * Runs actions on the dispatcher's thread, directly when already there and queued otherwise. Any
 * exception an action throws is reported to App Center Crashes with a 'stage' tag instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Dispatching;

namespace Cenovka.Utilities;

public static class DispatcherExtensions
{
    /// <summary>
    /// When dispatching, this returns before the action runs, and errors are logged rather than
    /// rethrown.
    /// </summary>
    public static void DispatchIfNeededAndLogException(this IDispatcher dispatcher, Action act, string stage)
    {
        if (!dispatcher.IsDispatchRequired) UIThreadCode(act, stage);
        else dispatcher.Dispatch(() => UIThreadCode(act, stage));

    }
    /// <summary>
    /// The returned task completes only after the action's own task finishes, in both the direct
    /// and the dispatched path.
    /// </summary>
    public static async Task DispatchIfNeededAndLogException(this IDispatcher dispatcher, Func<Task> act, string stage)
    {
        if (!dispatcher.IsDispatchRequired) await MainThreadCode(act, stage);
        else await dispatcher.DispatchAsync(async () => await MainThreadCode(act, stage));
    }

    /// <summary>
    /// Always queues, even on the UI thread, and runs the action after the given delay.
    /// </summary>
    public static void DispatchDelayedAndLogException(this IDispatcher dispatcher, TimeSpan delay, Action act, string stage)
    {
        dispatcher.DispatchDelayed(delay, () => UIThreadCode(act, stage));
    }

    private static void UIThreadCode(Action act, string stage)
    {
        try
        {
            act();
        }
        catch (Exception exc)
        {
            Crashes.TrackError(exc, new Dictionary<string, string>() { { "stage", stage } });
        }
    }

    private static async Task MainThreadCode(Func<Task> act, string stage)
    {
        try
        {
            await act();
        }
        catch (Exception exc)
        {
            Crashes.TrackError(exc, new Dictionary<string, string>() { { "stage", stage } });
        }
    }
}
