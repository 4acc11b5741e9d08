/*
 * Drives single tasks of one batch through the task page, the way a finger would. Each test opens
 * its task through OpenBatch and OpenTask, types and taps through Phone.Run, then reads the stored
 * result back through StoredTask from the local repository. The Phone and the app are shared with
 * every other test class. Dispose therefore returns to the overview and restores the sign-in
 * state, and tests that change a batch setting on the view model reset it in a finally block.
 */
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using ZenbeFen;
using ZenbeFen.Services;

namespace Cenovka.Tests;

/// <summary>
/// One task collected from the task list of batch ...01, as a finger does it: prices typed,
/// dialogs answered, photo taken, saved, skipped, the next task opened. Each test uses its own task.
/// </summary>
[Collection("phone")]
public class TaskScreenTests : IDisposable
{
    private readonly Phone phone;
    /// <summary>
    /// xunit creates a new instance for each test, so this records the sign-in state that each test
    /// found, for Dispose to restore.
    /// </summary>
    private readonly bool _wasSignedIn;

    /// <summary>
    /// The batch read back by StoredTask, and also the name of the media folder that holds its
    /// photos.
    /// </summary>
    private const string BatchId = "ba700000-0000-4000-8000-000000000001";
    /// <summary>
    /// Task ids used by StoredTask to find a stored row by Id.
    /// </summary>
    private const string Cola = "7a5c0000-0000-4000-8000-000001000001";
    private const string Lemonade = "7a5c0000-0000-4000-8000-000001000002";
    private const string StillWater = "7a5c0000-0000-4000-8000-000001000003";
    private const string FreshMilk = "7a5c0000-0000-4000-8000-000001000004";

    public TaskScreenTests(Phone phone)
    {
        this.phone = phone;
        _wasSignedIn = phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSettings>().IsLoggedIn);
    }

    [Fact]
    public async Task A_valid_price_saves_and_completes_the_task()
    {
        // 3490 is typed as a whole number because price decimals are off here, and it is stored
        // unchanged as CF_ActualPrice.
        OpenTask("Cola 1.5 l");
        phone.Run("type EntryActualPrice 3490");
        var screen = phone.Run("tap SaveAndClose");

        Assert.Contains("=== < ActiveBatchPage ===", screen);
        var (task, saved) = await StoredTask(Cola);
        Assert.NotNull(task.CF_CompletedAt);
        Assert.False(task.CF_WasSkipped);
        Assert.Equal(3490, saved.CF_ActualPrice);
    }

    [Fact]
    public void An_empty_or_unparsable_price_keeps_save_disabled()
    {
        OpenTask("Fresh milk 1 l");
        // "45,9x" is not an integer, so the error appears and saving stays disabled. Clearing the
        // entry removes the error, but saving stays disabled.
        var screen = phone.Run("type EntryActualPrice 45,9x");
        Assert.Contains("Invalid value - must be an integer!", screen);
        Assert.Contains("[button SaveAndClose] Save and close (disabled)", screen);

        screen = phone.Run("type EntryActualPrice");
        Assert.DoesNotContain("Invalid value", screen);
        Assert.Contains("[button SaveAndNextProduct] Save and next product (disabled)", screen);
        // The task is left without saving, so its stored row stays as it was.
        LeaveTaskLosingChanges();
    }

    [Fact]
    public async Task An_actual_price_above_the_regular_one_is_saved_only_when_confirmed()
    {
        OpenTask("Lemonade orange 1.5 l");
        phone.Run("tap IsPromoPrice");
        phone.Run("type EntryActualPrice 3290");
        phone.Run("type EntryRegularPrice 3000");

        // Actual 3290 above regular 3000 raises the alert before anything is stored.
        var screen = phone.Run("tap SaveAndClose");
        Assert.Contains("*** alert: Regular price is less than actual price", screen);
        // "Change" returns to the task page, and CF_CompletedAt stays null, so nothing was
        // completed.
        screen = phone.Run("answer Change");
        Assert.Contains("=== < TaskPage ===", screen);
        Assert.Null((await StoredTask(Lemonade)).Task.CF_CompletedAt);

        phone.Run("tap SaveAndClose");
        // Confirming stores both prices and completes the task.
        screen = phone.Run("answer Confirm regular price");
        Assert.Contains("=== < ActiveBatchPage ===", screen);
        var (task, saved) = await StoredTask(Lemonade);
        Assert.NotNull(task.CF_CompletedAt);
        Assert.Equal((3290, 3000), (saved.CF_ActualPrice, saved.CF_RegularPrice));
    }

    [Fact]
    public async Task Skipping_a_task_with_data_asks_first()
    {
        OpenTask("Still water 1.5 l");
        phone.Run("type EntryActualPrice 1290");

        // The price typed earlier counts as data, so Skip asks first. Answering No leaves the task
        // uncompleted.
        var screen = phone.Run("tap Skip");
        Assert.Contains("This task already has data. Do you really want to skip it?", screen);
        phone.Run("answer No");
        Assert.Null((await StoredTask(StillWater)).Task.CF_CompletedAt);

        phone.Run("tap Skip");
        // A confirmed skip both completes the task and marks it CF_WasSkipped.
        screen = phone.Run("answer Yes");
        Assert.Contains("=== < ActiveBatchPage ===", screen);
        var (task, _) = await StoredTask(StillWater);
        Assert.NotNull(task.CF_CompletedAt);
        Assert.True(task.CF_WasSkipped);
    }

    [Fact]
    public void A_promo_price_beyond_what_the_store_holds_is_reported_as_invalid()
    {
        OpenTask("Hard cheese 200 g");
        // Prices with decimals, as the server sends a batch that enables them.
        var batch = phone.On(() => ((TaskViewModel)App.NavigationPage.CurrentPage.BindingContext).ActiveBatchViewModel);
        // The setting is changed only on the in-memory batch view model. The finally block
        // switches it off again so later tests see whole prices.
        phone.On(() => batch.EnablePriceDecimals = true);
        try
        {
            phone.Run("tap IsPromoPrice");
            phone.Run("pick PromoType1Dropdown Price discount");
            // 99999999 is beyond the accepted range, so the value is not taken and
            // CF_PromoType1NumericValue2 stays null.
            var screen = phone.Run("type EnterPromoType1Y 99999999");

            Assert.Contains("Invalid value - out of range!", screen);
            Assert.Null(phone.On(() => ((TaskViewModel)App.NavigationPage.CurrentPage.BindingContext).CF_PromoType1NumericValue2));
        }
        finally
        {
            phone.On(() => batch.EnablePriceDecimals = false);
        }
        LeaveTaskLosingChanges();
    }

    [Fact]
    public async Task A_volume_difference_in_a_batch_that_asks_only_for_confirmation_is_saved_without_a_photo()
    {
        OpenTask("Cola 1.5 l");
        // Volume collected, a difference above 10 % confirmed only, as the server sends a batch.
        var batch = phone.On(() => ((TaskViewModel)App.NavigationPage.CurrentPage.BindingContext).ActiveBatchViewModel);
        // Tuple assignment sets all three batch settings in one UI-thread call. 0.1 is the 10 %
        // difference named in the comment above.
        phone.On(() => (batch.CollectVolume, batch.RequirePictureForVolumeDifference, batch.RequireOnlyConfirmationForVolumeDifference) = (true, 0.1, true));
        try
        {
            // Opened again, so the page shows the volume.
            LeaveTaskLosingChanges();
            // Task descriptions come from the batch list, so the test reopens the task by name.
            phone.Run("select Cola 1.5 l");
            phone.Run("type EntryActualPrice 3490");
            phone.Run("type EntryVolume 1.0");
            var screen = phone.Run("tap SaveAndClose");
            Assert.Contains("*** alert: Volume is different - The entered volume is different from the expected volume. Do you want to confirm it?", screen);
            // With only confirmation required, answering saves the task, and
            // CF_MandatoryImageFileName stays empty.
            screen = phone.Run("answer Confirm volume");

            Assert.Contains("=== < ActiveBatchPage ===", screen);
            var (task, saved) = await StoredTask(Cola);
            Assert.NotNull(task.CF_CompletedAt);
            Assert.True(string.IsNullOrEmpty(saved.CF_MandatoryImageFileName));
        }
        finally
        {
            // Resets all three settings to null in one call, whether or not an assertion failed.
            phone.On(() => (batch.CollectVolume, batch.RequirePictureForVolumeDifference, batch.RequireOnlyConfirmationForVolumeDifference) = (null, null, null));
        }
    }

    [Fact]
    public void A_photo_is_stored_under_the_tasks_name_in_the_batchs_media_folder()
    {
        OpenTask("Hard cheese 200 g");
        // The id is read before the photo, because the file name must match {taskId}_00_*.jpg.
        var taskId = phone.On(() => ((TaskViewModel)App.NavigationPage.CurrentPage.BindingContext).Id);
        var screen = phone.Run("tap TakePicture");

        Assert.Contains("[label] 1/5", screen);
        // Assert.Single fails on zero or several matches, so exactly one photo must exist in the
        // first slot, 00, under files/media/BatchId.
        var photo = Assert.Single(Directory.GetFiles(Path.Combine(phone.DataFolder, "files", "media", BatchId), $"{taskId}_00_*.jpg"));
        Assert.Equal(Path.GetFileName(photo), phone.On(() => ((TaskViewModel)App.NavigationPage.CurrentPage.BindingContext).CF_ImageFileName01));

        // Deleted again, so no other test's synchronization uploads it.
        phone.Run("tap DeleteLastPicture");
        // Answering Yes deletes the file, which the next assertion checks on disk.
        phone.Run("answer Yes");
        Assert.False(File.Exists(photo));
        LeaveTaskLosingChanges();
    }

    [Fact]
    public async Task Save_and_next_opens_the_next_task_of_the_search()
    {
        OpenTask("Fresh milk 1 l");
        phone.Run("type EntryActualPrice 2490");
        // In the filtered list, Hard cheese 200 g follows Fresh milk 1 l, so it is the task that
        // must open next, while Fresh milk is stored as completed.
        var screen = phone.Run("tap SaveAndNextProduct");

        Assert.Contains("=== < TaskPage ===", screen);
        Assert.Contains("[label] Hard cheese 200 g", screen);
        Assert.NotNull((await StoredTask(FreshMilk)).Task.CF_CompletedAt);
        LeaveTaskLosingChanges();
    }

    [Fact]
    public void A_scanned_ean_of_another_task_opens_it()
    {
        OpenTask("Cola 1.5 l");
        // The batch setting that lets a scan on the task page open another task, as the server sends it.
        phone.On(() => ((TaskViewModel)App.NavigationPage.CurrentPage.BindingContext).ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected = true);
        // The setting is changed on the in-memory batch view model before the scan is started.
        phone.Run("type EntryActualPrice 3490");
        phone.Run("scan");
        // This EAN belongs to the Still water task, so validating it opens that task instead of
        // Cola.
        phone.Run("type NextEan 8594001100033");
        var screen = phone.Run("tap NextEanValidate");

        Assert.Contains("=== < TaskPage ===", screen);
        Assert.Contains("[label] Still water 1.5 l", screen);
        LeaveTaskLosingChanges();
    }

    [Fact]
    public async Task A_new_item_is_saved_once_its_one_required_picture_is_taken()
    {
        // Only the batch is opened. A search text that matches no task offers AddNewTask, and Yes
        // creates the item.
        OpenBatch();
        phone.Run("type SearchBar Orange juice");
        phone.Run("tap AddNewTask");
        phone.Run("answer Yes");
        phone.Run("type EntryActualPrice 1990");

        var screen = phone.Run("tap SaveAndClose");
        Assert.Contains("*** alert: Picture is required", screen);
        // This answer takes the single required picture, after which the save goes through.
        screen = phone.Run("answer Take one picture");

        Assert.Contains("=== < ActiveBatchPage ===", screen);
        // The new item's id is not known beforehand, so the row is found by its description.
        var (newItem, saved) = await StoredTask(t => t.CF_Description == "Orange juice");
        Assert.NotNull(newItem.CF_CompletedAt);
        Assert.False(string.IsNullOrEmpty(saved.CF_MandatoryImageFileName));
    }

    /// <summary>Each test ends back on the overview, signed in or out as it found the phone.</summary>
    public void Dispose()
    {
        // Returns to the overview first, because the menu with Logout is reached from there.
        GoHome();
        if (_wasSignedIn)
            return;
        phone.Run("menu");
        phone.Run("tap Logout");
    }

    /// <summary>Opens the task from the list with done and skipped tasks shown.</summary>
    private void OpenTask(string description)
    {
        OpenBatch();
        // Shows done and skipped tasks, because other tests may already have completed or skipped
        // the task being opened.
        phone.Run("tap ExtendedFilter");
        phone.Run("tap ShowSkipped");
        phone.Run("tap ShowCompleted");
        var screen = phone.Run($"select {description}");
        // Fails at once if select did not open the task with this description.
        Assert.Contains($"[label] {description}", screen);
    }

    /// <summary>Signs in, synchronizes when the batch is not on the phone yet, and opens it.</summary>
    private void OpenBatch()
    {
        GoHome();
        var screen = phone.SignIn();
        // The batch title appears on the overview only once the batch is on the phone. Until then
        // a synchronization fetches it.
        if (!screen.Contains("Full check: prices, promo, facings, photos"))
        {
            phone.Run("menu");
            phone.Run("tap Synchronize");
            GoHome();
        }
        phone.Run("select Full check: prices, promo, facings, photos");
    }

    private void GoHome()
    {
        // At most 8 back presses. If the overview is not reached, the method returns quietly and
        // the next step fails instead.
        for (var i = 0; i < 8; i++)
        {
            var screen = phone.Screen();
            // The screen text marks open dialogs and alerts with "*** ", so the overview only
            // counts when none is showing.
            if (screen.StartsWith("=== Instore Pricing Tool ===") && !screen.Contains("*** "))
                return;
            // The back key closes a dialog, the menu or a page.
            phone.Run("back");
        }
    }

    private void LeaveTaskLosingChanges()
    {
        // The alert appears only when the task has unsaved changes, so Yes is answered only then.
        if (phone.Run("tap BackToTheList").Contains("*** alert: Unsaved changes will be lost"))
            phone.Run("answer Yes");
    }

    /// <summary>The task as the store has it: its row and its view model.</summary>
    private Task<(TaskBasicInfoViewModel Task, TaskViewModel Saved)> StoredTask(string id) => StoredTask(t => t.Id == id);

    /// <summary>
    /// Each repository call starts on the UI thread through phone.On. The Task it returns is
    /// awaited here on the test thread, so the app's loop keeps running meanwhile.
    /// </summary>
    private async Task<(TaskBasicInfoViewModel Task, TaskViewModel Saved)> StoredTask(Func<TaskBasicInfoViewModel, bool> which)
    {
        var repository = phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>());
        var batch = await phone.On(() => repository.GetActiveBatchViewModelOrDefaultAsync(BatchId));
        // Single throws when no task, or more than one, matches.
        var task = batch.AllTasks.Single(which);
        return (task, await phone.On(() => repository.GetTaskViewModelAsync(task, batch)));
    }
}
