/*
 * Opens a task page on the app's single navigation stack. It either reuses an existing TaskPage by
 * rebinding it to a new view model, or creates a fresh page and pushes it. Both paths time
 * themselves with a stopwatch, write debug log lines, and send the elapsed time to analytics as a
 * coarse bucket label. Navigation goes through the static App.NavigationPage; when it is null
 * nothing is pushed: the rebind path tracks an error and returns, and the create path returns
 * null. New pages are built from the injected device event bus and the task's active batch view
 * model.
 */
using Cenovka.Utilities;
using Cenovka.ViewModels;
using ZenbeFen.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using dalvetec.shared.xapps;
using System.Diagnostics;

namespace ZenbeFen.Services
{
    public class TaskPageNavigator : ITaskPageNavigator
    {
        /// <summary>
        /// Only used when the create path constructs a TaskPage; the rebind path never touches it.
        /// </summary>
        private readonly IDeviceEventBus _deviceEventBus;

        public TaskPageNavigator(IDeviceEventBus deviceEventBus)
        {
            _deviceEventBus = deviceEventBus;
        }

        /// <summary>
        /// Rebinds a page the caller already holds and makes sure it ends up on top of the stack.
        /// All three arguments are checked before any navigation, and taskId appears only in log
        /// messages.
        /// </summary>
        public async Task RebindExistingTaskPageAndThenOpenAsync(TaskPage taskPage, TaskViewModel newTaskViewModel, string taskId)
        {
            if (taskPage == null)
            {
                throw new ArgumentNullException(nameof(taskPage));
            }

            if (newTaskViewModel == null)
            {
                throw new ArgumentNullException(nameof(newTaskViewModel));
            }

            if (string.IsNullOrEmpty(taskId))
            {
                throw new ArgumentException($"'{nameof(taskId)}' cannot be null or empty.", nameof(taskId));
            }

            // Timing starts after validation, so the reported duration covers the rebind plus any
            // push.
            Stopwatch sw = Stopwatch.StartNew();
            // Without a navigation page the page is neither rebound nor pushed; only an error is
            // tracked.
            if (App.NavigationPage == null)
            {
                Crashes.TrackError(new Exception("RebindExistingTaskPageAndThenOpenAsync - No NavigationPage"));
                return;
            }

            // Rebinding happens before the stack check, so a page that is already visible shows
            // the new view model without being pushed again.
            taskPage.RebindViewModel(newTaskViewModel);

            XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync RebindViewModel {taskId} [Case: TaskPage already exist]. New BindingContextAsActiveBatchVM Id: {newTaskViewModel?.Id}, CF_EAN: {newTaskViewModel?.CF_EAN}, CF_Description: {newTaskViewModel?.CF_Description} - {sw.ElapsedMilliseconds}");

            // This compares against the top page by reference; a match means the page is visible
            // and no push is needed.
            if (App.NavigationPage.Navigation.NavigationStack.LastOrDefault() == taskPage) // Page is already open
            {
                XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync PageALreadyOpenedAndVisible {taskId} [Case: TaskPage already exist] - {sw.ElapsedMilliseconds}");
            }
            else
            {
                // Here the page sits somewhere below the top. The case is recorded, and the page
                // is removed first so the following push does not leave the same instance in the
                // stack twice.
                if (App.NavigationPage.Navigation.NavigationStack.Contains(taskPage))
                {
                    Crashes.TrackError(new Exception("RebindExistingTaskPageAndThenOpenAsync - App.NavigationPage.Navigation.NavigationStack.Contains(taskPage)"));
                    App.NavigationPage.Navigation.RemovePage(taskPage); // to make sure trailing TaskPages in navigation stack are removed ( happened on 26.8.2024 when using Android Back button multiple times to navigate back)
                }

                await App.NavigationPage.Navigation.PushAsync(taskPage);
                XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync PushAsync {taskId} [Case: TaskPage already exist] - {sw.ElapsedMilliseconds}");
            }

            // Thresholds are tested from largest to smallest, so the first match wins. For
            // example, 420 ms fails the 1000 and 500 tests and becomes "> 300 ms", while exactly
            // 150 ms falls through to "<= 150 ms". The initial "unknown" is always overwritten.
            string durationSlotValue = "unknown";
            if (sw.ElapsedMilliseconds > 1000) durationSlotValue = "> 1 sec";
            else
                if (sw.ElapsedMilliseconds > 500) durationSlotValue = "> 500 ms";
            else
                    if (sw.ElapsedMilliseconds > 300) durationSlotValue = "> 300 ms";
            else
                        if (sw.ElapsedMilliseconds > 200) durationSlotValue = "> 200 ms";
            else
                            if (sw.ElapsedMilliseconds > 150) durationSlotValue = "> 150 ms";
            else
                durationSlotValue = "<= 150 ms";

            // Only the bucket label is sent, never the raw milliseconds.
            Analytics.TrackEvent("RebindExistingTaskPageAndThenOpenAsync", new Dictionary<string, string>
            {
                { "duration slot", durationSlotValue}
            });
        }

        /// <summary>
        /// Reuses the top page when it is a TaskPage; otherwise builds and pushes a new one.
        /// Returns the page now shown, or null when no navigation page exists. Unlike the rebind
        /// method, it does not validate its arguments.
        /// </summary>
        public async Task<TaskPage> CreateTaskPageIfItDoesNotExistAndThenBindOpenAsync(TaskViewModel taskViewModel, string taskId)
        {


            Stopwatch sw = Stopwatch.StartNew();
            XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync {taskId} - Start - {sw.ElapsedMilliseconds}");
            if (App.NavigationPage != null)
            {
                // Only the top of the stack is inspected; a TaskPage deeper in the stack is not
                // reused, and a new page is created instead.
                Page activePage = App.NavigationPage.Navigation.NavigationStack.LastOrDefault();
                if (activePage is TaskPage taskPage) // Page is already open
                {
                    // This event sends the raw elapsed milliseconds as a string, unlike the
                    // bucketed events elsewhere in this class.
                    Analytics.TrackEvent("Opening Existing task", new Dictionary<string, string>
                    {
                        { "duration", sw.ElapsedMilliseconds.ToString() }
                    });
                    XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync BindingContext {taskId} [Case: NavigationStack.Last is taskPage]. New BindingContextAsActiveBatchVM Id: {taskViewModel?.Id}, CF_EAN: {taskViewModel?.CF_EAN}, CF_Description: {taskViewModel?.CF_Description} - {sw.ElapsedMilliseconds}");
                    // The existing page is rebound in place and not pushed, so the navigation
                    // stack stays unchanged on this path.
                    taskPage.RebindViewModel(taskViewModel);
                    // Same bucket ladder as in RebindExistingTaskPageAndThenOpenAsync.
                    string durationSlotValue = "unknown";
                    if (sw.ElapsedMilliseconds > 1000) durationSlotValue = "> 1 sec";
                    else
                        if (sw.ElapsedMilliseconds > 500) durationSlotValue = "> 500 ms";
                    else
                            if (sw.ElapsedMilliseconds > 300) durationSlotValue = "> 300 ms";
                    else
                                if (sw.ElapsedMilliseconds > 200) durationSlotValue = "> 200 ms";
                    else
                                    if (sw.ElapsedMilliseconds > 150) durationSlotValue = "> 150 ms";
                    else
                        durationSlotValue = "<= 150 ms";

                    Analytics.TrackEvent("TaskPage - Rebind ViewModel", new Dictionary<string, string>
                {
                    { "duration slot", durationSlotValue}
                });
                }
                else
                {
                    Analytics.TrackEvent("Creating New task page - Start");
                    XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync New TaskPage {taskId} - Start");
                    // A new TaskPage needs the active batch view model at construction, so the
                    // method throws rather than build a page without it. ActiveBatchViewModel is
                    // required only on this path.
                    if (taskViewModel.ActiveBatchViewModel == null)
                    {
                        throw new InvalidOperationException("CreateTaskPageIfItDoesNotExistAndThenBindOpenAsync - Creating new page is not possible - TaskViewModel.ActiveBatchViewModel ==null");
                    }

                    taskPage = new TaskPage(_deviceEventBus, taskViewModel.ActiveBatchViewModel);
                    XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync New TaskPage {taskId} - Done - {sw.ElapsedMilliseconds}");
                    // These buckets are finer because the stopwatch has so far timed only
                    // construction. The thresholds skip from 300 to 100, so 250 ms becomes "> 100
                    // ms", 75 ms becomes "> 50 ms", and exactly 30 ms becomes "<= 30 ms".
                    string durationSlotValue = "unknown";
                    if (sw.ElapsedMilliseconds > 1000) durationSlotValue = "> 1 sec";
                    else
                        if (sw.ElapsedMilliseconds > 500) durationSlotValue = "> 500 ms";
                    else
                            if (sw.ElapsedMilliseconds > 300) durationSlotValue = "> 300 ms";
                    else
                                if (sw.ElapsedMilliseconds > 100) durationSlotValue = "> 100 ms";
                    else
                                    if (sw.ElapsedMilliseconds > 50) durationSlotValue = "> 50 ms";
                    else
                                        if (sw.ElapsedMilliseconds > 30) durationSlotValue = "> 30 ms";
                    else
                        durationSlotValue = "<= 30 ms";
                    Analytics.TrackEvent("Page creation", new Dictionary<string, string>
                    {
                        { "duration slot", durationSlotValue}
                    });

                    XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync BindingContext {taskId} [Case: NavigationStack.Contains(taskPage)] - {sw.ElapsedMilliseconds}");
                    taskPage.BindingContext = taskViewModel;  // ShowInputFields sets viewmodel anyway - but let's have it properly before push
                    XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync PushAsync {taskId} [Case: NavigationStack.Contains(taskPage)] - {sw.ElapsedMilliseconds}");
                    await App.NavigationPage.Navigation.PushAsync(taskPage);
                    XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync RecalculateState {taskId} [Case: NavigationStack.Contains(taskPage)] - {sw.ElapsedMilliseconds}");
                    // State is recalculated only on the new-page path, after the push has
                    // completed.
                    taskViewModel.RecalculateState();
                    // The same stopwatch keeps running, so this bucket covers construction,
                    // binding, push and recalculation together; for example, 1200 ms gives "> 1
                    // sec".
                    string durationSlotValue2 = "unknown";
                    if (sw.ElapsedMilliseconds > 3000) durationSlotValue2 = "> 3 sec";
                    else
                        if (sw.ElapsedMilliseconds > 2000) durationSlotValue2 = "> 2 sec";
                    else
                            if (sw.ElapsedMilliseconds > 1500) durationSlotValue2 = "> 1.5 sec";
                    else
                                if (sw.ElapsedMilliseconds > 1000) durationSlotValue2 = "> 1 sec";
                    else
                                    if (sw.ElapsedMilliseconds > 500) durationSlotValue2 = "> 500 ms";
                    else
                        durationSlotValue2 = "<= 500 ms";

                    Analytics.TrackEvent("TaskPage -New", new Dictionary<string, string>
                    {
                        { "duration slot", durationSlotValue2}
                    });
                    // A full garbage collection is forced after each new page opens; it runs after
                    // both timing events have been sent, so it is not counted in them.
                    GC.Collect();
                }

                // The log label names the existing-page case, but this line runs after both
                // branches.
                XAppsServiceLocator.Log.Debug($"DoOpenTaskAsync {taskId} - Done [Case: NavigationStack.Last is taskPage] - {sw.ElapsedMilliseconds}");
                return taskPage;
            }

            // Reached only when App.NavigationPage is null, so callers must handle a null page.
            return null;
        }
    }
}
