/*
 * Drives the app through the shared phone by text commands, checking the screen text each command
 * returns and the state read straight from the local batch repository. Each test starts from
 * Overview, which signs in and synchronizes only when the overview lacks that, so tests in the
 * "phone" collection share one session. Tests needing their own batch build it with MadeUpBatch
 * and MadeUpTask, write it with Store and undo it with Remove in finally. Rows, Counts and
 * DeveloperCounts pull values out of screen lines by regex; repository work runs inside phone.On
 * and blocks on the returned task.
 */
using System.Text.RegularExpressions;
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using ZenbeFen;
using ZenbeFen.Services;

namespace Cenovka.Tests;

/// <summary>
/// Opening a batch from the overview, its task list (search, category filter, swipes, free items,
/// the "..." menu, finishing) and the developer page. Batch -03 for the list; made-up batches,
/// stored through the repository as a synchronization stores them, for the rest.
/// </summary>
[Collection("phone")]
public class BatchScreenTests(Phone phone)
{
    /// <summary>
    /// Store associates every made-up batch with this user id.
    /// </summary>
    private const string AuditorId = "a0d17000-0000-4000-8000-000000000001";
    /// <summary>
    /// Read back after working in the "Presence and EAN check" batch, so both name the same batch.
    /// </summary>
    private const string Batch3 = "ba700000-0000-4000-8000-000000000003";

    [Fact]
    public void Opening_the_stored_batch_lists_its_tasks()
    {
        // Skipped and completed tasks are shown too, so the three rows hold even after another
        // test has swiped tasks of this batch.
        var screen = OpenBatch3WithAllTasksShown();

        Assert.Equal(new[] { "Cheddar slices 150 g", "Cola cherry 1 l", "Still water 0.5 l" }, Rows(screen));
        phone.Run("back");
    }

    [Fact]
    public void Search_by_text_or_EAN_and_the_category_filter_narrow_the_list()
    {
        OpenBatch3WithAllTasksShown();

        Assert.Equal(new[] { "Cola cherry 1 l" }, Rows(phone.Run("type SearchBar cola")));
        Assert.Equal(new[] { "Still water 0.5 l" }, Rows(phone.Run("type SearchBar 4400031")));
        // The two words belong to different tasks, so nothing matches and the empty label shows
        // instead of rows.
        Assert.Contains("[label] There is no item.", phone.Run("type SearchBar cola water"));
        // Typing nothing clears the search, so the filter below starts from the full list.
        phone.Run("type SearchBar");

        Assert.Contains("[row] -- No category --", phone.Run("tap FilterButton"));
        var screen = phone.Run("select Hard cheese");
        Assert.Contains("[button RemoveFilter] Hard cheese X", screen);
        Assert.Equal(new[] { "Cheddar slices 150 g" }, Rows(screen));
        // Filter and search combine: the cheese filter plus "cola" leaves no row.
        Assert.Empty(Rows(phone.Run("type SearchBar cola")));
        phone.Run("type SearchBar");
        // The search is already cleared, so removing the filter brings back all three tasks.
        Assert.Equal(3, Rows(phone.Run("tap RemoveFilter")).Length);
        phone.Run("back");
    }

    [Fact]
    public void Swiping_completes_one_task_and_skips_another_and_the_overview_counts_them()
    {
        var before = Counts(Overview());
        var open = Rows(phone.Run("select Presence and EAN check"));
        // Opened without the extended filter, the list shows only open tasks, so its length equals
        // the overview's "To do".
        Assert.Equal(before.ToDo, open.Length);

        // Swiping right completes a task and swiping left skips it; names are taken from the list,
        // so the test works whichever tasks are still open.
        phone.Run($"swipe right {open[0]}");
        var screen = phone.Run($"swipe left {open[1]}");

        Assert.DoesNotContain(open[0], screen);
        Assert.DoesNotContain(open[1], screen);
        var tasks = StoredTasks(Batch3);
        var (completed, skipped) = (tasks.Single(a => a.SkuDescription == open[0]), tasks.Single(a => a.SkuDescription == open[1]));
        Assert.True(completed.CF_CompletedAt != null && completed.CF_WasSkipped != true);
        Assert.True(skipped.CF_CompletedAt != null && skipped.CF_WasSkipped == true);
        // Back on the overview, e.g. 3/0/0 before becomes 1/1/1.
        Assert.Equal((before.ToDo - 2, before.Done + 1, before.Skipped + 1), Counts(phone.Run("back")));
    }

    [Fact]
    public void A_batch_that_has_not_started_cannot_be_opened_and_says_why()
    {
        // A start time tomorrow makes the batch not yet started.
        var batch = MadeUpBatch("ba700000-0000-4000-8000-0000000000a1", "Not started yet", DateTimeOffset.Now.AddDays(1));
        try
        {
            Store(batch, MadeUpTask(batch, "Tomorrow's juice"));

            var screen = phone.Run("select Not started yet");

            Assert.Contains("*** alert: Unable to open batch", screen);
            // Only the text before the first placeholder is compared, since the shown message has
            // values filled in: a text "X {0}" is checked as "X".
            Assert.Contains(Text("ThisBatchCannotBeOpenedYet").Split('{')[0].Trim(), screen);
            Assert.DoesNotContain("*** alert", phone.Run("answer Close"));
        }
        finally
        {
            // In finally, so a failed assertion still takes the batch away for later tests.
            Remove(batch);
        }
    }

    [Fact]
    public void A_free_item_joins_the_list_and_the_batch_is_finished_and_reopened_once_all_is_done()
    {
        var batch = MadeUpBatch("ba700000-0000-4000-8000-0000000000a2", "Free items", DateTimeOffset.Now.AddDays(-1));
        batch.EnableFreeItemCollection = true;
        try
        {
            Store(batch, MadeUpTask(batch, "Apple juice 1 l"));
            phone.Run("select Free items");

            // The search text becomes the new item's description, checked below as "Pear juice".
            phone.Run("type SearchBar Pear juice");
            Assert.Contains("*** alert: New item", phone.Run("tap AddNewTask"));
            phone.Run("answer Yes");
            phone.Run("tap SaveAndClose");
            phone.Run("type SearchBar");
            // With the search cleared, completing the only original task leaves nothing open,
            // which brings up the finish button.
            var screen = phone.Run("swipe right Apple juice 1 l");

            Assert.Contains("[button FinishMarkCompleted]", screen);
            var tasks = StoredTasks(batch.Id.ToString());
            Assert.Equal(2, tasks.Count);
            Assert.All(tasks, a => Assert.NotNull(a.CF_CompletedAt));
            Assert.Contains(tasks, a => a.CF_Description == "Pear juice" && a.CF_IsCreatedByAuditorApp == true);

            Assert.Contains("*** alert: Completed", phone.Run("tap FinishMarkCompleted"));
            phone.Run("answer OK");
            Assert.NotNull(StoredBatch(batch).CF_CompletedAt);
            Assert.Contains("[button FinishMarkCompleted]", phone.Run("tap ReopenMarkIncomplete"));
            Assert.Null(StoredBatch(batch).CF_CompletedAt);
            // Both tasks count as done: the free item and the swiped one.
            Assert.Equal((0, 2, 0), Counts(phone.Run("back"), "Free items"));
        }
        finally
        {
            Remove(batch);
        }
    }

    [Fact]
    public void The_menu_forces_completed_tasks_to_upload_and_skips_the_rest_completing_the_batch()
    {
        var batch = MadeUpBatch("ba700000-0000-4000-8000-0000000000a3", "Menu actions", DateTimeOffset.Now.AddDays(-1));
        batch.EnableSkipAllUncompletedTasks = true;
        var uploaded = MadeUpTask(batch, "Uploaded milk");
        // Completed before it is stored, so it is the only completed task of the three.
        uploaded.CF_CompletedAt = DateTimeOffset.Now.AddHours(-1);
        try
        {
            Store(batch, uploaded, MadeUpTask(batch, "Open bread"), MadeUpTask(batch, "Open butter"));
            phone.Run("select Menu actions");
            // Stored as a synchronization stores it, no task counts as changed yet.
            Assert.Empty(ChangedTasks(batch));

            phone.Run("tap menu");
            phone.Run("answer Force all items to be synchronized");
            // Only the completed task is marked for upload; open tasks are left as they are.
            Assert.Equal(new[] { uploaded.Id }, ChangedTasks(batch));

            phone.Run("tap menu");
            phone.Run("answer Skip all uncompleted tasks and complete the batch");
            var screen = phone.Run("answer Yes");

            Assert.Contains("[button ReopenMarkIncomplete]", screen);
            Assert.NotNull(StoredBatch(batch).CF_CompletedAt);
            // The two open tasks were skipped, the completed one stays done.
            Assert.Equal((0, 1, 2), Counts(phone.Run("back"), "Menu actions"));
        }
        finally
        {
            Remove(batch);
        }
    }

    [Fact]
    public void Each_developer_action_changes_as_many_tasks_as_it_says()
    {
        var batch = MadeUpBatch("ba700000-0000-4000-8000-0000000000a4", "Developer tools", DateTimeOffset.Now.AddDays(-1));
        batch.EnableFreeItemCollection = true;
        try
        {
            Store(batch, MadeUpTask(batch, "Dev one"), MadeUpTask(batch, "Dev two"), MadeUpTask(batch, "Dev three"));
            // The developer page needs supervisor mode, unlocked with today's code from the same
            // service the app checks.
            SupervisorMode("type SupervisorCode " + new SupervisorCodeService().GetSupervisorCodeForToday(DateTimeOffset.Now), "tap Verify");
            phone.Run("select Developer tools");
            Assert.Contains("[label] 3", phone.Run("tap Developers"));

            phone.Run("type #1 2");
            var screen = phone.Run("tap Get and complete tasks");
            // Two tasks were completed: 3 in all, 1 available, 2 completed.
            Assert.Equal(new[] { "3", "1", "2" }, DeveloperCounts(screen));

            phone.Run("type #2 2");
            // Two tasks generated and completed: 5 in all, 1 still available, 4 completed.
            Assert.Equal(new[] { "5", "1", "4" }, DeveloperCounts(phone.Run("tap Generate and complete tasks")));

            phone.Run("type #3 3");
            phone.Run("tap Get completed tasks and update");
            // The third action sets the description "item" on the number of completed tasks typed,
            // 3 here.
            Assert.Equal(3, StoredTasks(batch.Id.ToString()).Count(a => a.CF_Description == "item"));

            Assert.Equal(new[] { "Dev three" }, Rows(phone.Run("back")));
            Assert.Equal((1, 4, 0), Counts(phone.Run("back"), "Developer tools"));
        }
        finally
        {
            // Left even when the test fails, so later tests don't run in supervisor mode.
            SupervisorMode("tap CancelSupervisorMode");
            Remove(batch);
        }
    }

    /// <summary>Signed in, on the overview, with the server's batches synchronized.</summary>
    private string Overview()
    {
        phone.Run("menu");
        var screen = phone.Run("tap Overview");
        // No signed-in user label means the session ended, so sign in again.
        if (!screen.Contains("[label] auditor01"))
            screen = phone.SignIn();
        // Batch -03 already listed means synchronization already happened, so it is skipped.
        if (screen.Contains("Presence and EAN check"))
            return screen;
        phone.Run("menu");
        phone.Run("tap Synchronize");
        // Back from the synchronize page lands on the overview, whose text is returned.
        return phone.Run("back");
    }

    private string OpenBatch3WithAllTasksShown()
    {
        Overview();
        phone.Run("select Presence and EAN check");
        phone.Run("tap ExtendedFilter");
        phone.Run("tap ShowSkipped");
        return phone.Run("tap ShowCompleted");
    }

    private void SupervisorMode(params string[] commands)
    {
        Overview();
        phone.Run("menu");
        phone.Run("tap SupervisorMode");
        foreach (var command in commands)
            phone.Run(command);
        phone.Run("back");
    }

    /// <summary>The first text of each task row.</summary>
    private static string[] Rows(string screen) => Regex.Matches(screen, @"^\[row\] ([^|{]+?) *(\||\{)", RegexOptions.Multiline)
        .Select(a => a.Groups[1].Value).ToArray();

    /// <summary>
    /// For each caption, the number on the label line after it; a caption not on screen yields an
    /// empty string.
    /// </summary>
    private static string[] DeveloperCounts(string screen) =>
        new[] { "All tasks", "Available tasks", "Completed tasks" }.Select(a => Regex.Match(screen, $@"\[label\] {a}\n\[label\] (\d+)").Groups[1].Value).ToArray();

    /// <summary>
    /// E.g. "[row] Free items ... To do: 0 | Done: 2 | Skipped: 0" gives (0, 2, 0); on no match the
    /// assertion fails and shows the screen.
    /// </summary>
    private static (int ToDo, int Done, int Skipped) Counts(string screen, string batch = "Presence and EAN check")
    {
        var counts = Regex.Match(screen, $@"\[row\] {batch}.*To do: (\d+) \| Done: (\d+) \| Skipped: (\d+)");
        Assert.True(counts.Success, screen);
        return (int.Parse(counts.Groups[1].Value), int.Parse(counts.Groups[2].Value), int.Parse(counts.Groups[3].Value));
    }

    /// <summary>
    /// Resolved through phone.On, like every other service call in these tests.
    /// </summary>
    private string Text(string key) => phone.On(() => XAppsServiceLocator.Resolve<ITranslatorService>().GetText(key));

    /// <summary>
    /// Only the id, basket name and start differ between made-up batches; the start decides whether
    /// the batch may be opened.
    /// </summary>
    private static CollectableAuditorBatchWithoutTasksDto MadeUpBatch(string id, string basketName, DateTimeOffset start) => new()
    {
        Id = Guid.Parse(id),
        ProjectId = Guid.Parse("9a0e0000-0000-4000-8000-000000000001"),
        BasketName = basketName,
        StoreName = "Test store " + basketName,
        StartTime = start,
        RequestedEndTime = DateTimeOffset.Now.AddDays(30),
        ServerActivatedAt = DateTimeOffset.Now.AddDays(-2),
        ServerLastGeneratedOrUpdatedAt = DateTimeOffset.Now.AddDays(-2),
    };

    /// <summary>
    /// Shared by all tests and only increased, so each made-up task gets a new insert order index,
    /// ascending in the order the tasks are made.
    /// </summary>
    private static int _taskIndex;

    private static CollectableTaskDto MadeUpTask(CollectableAuditorBatchWithoutTasksDto batch, string description) => new()
    {
        Id = Guid.NewGuid(),
        AuditorBatchId = batch.Id,
        SkuDescription = description,
        BatchInsertOrderIndex = ++_taskIndex,
    };

    /// <summary>
    /// Stores the batch and its tasks for the signed-in auditor as a synchronization does, and
    /// shows the overview loaded again.
    /// </summary>
    private void Store(CollectableAuditorBatchWithoutTasksDto batch, params CollectableTaskDto[] tasks)
    {
        // Overview first, so the root page is the overview whose view model is cast below.
        Overview();
        Repository(async repository =>
        {
            await repository.ReplaceBatchAndMarkAsJustUploadedAsync(batch.Id, batch);
            await repository.EnsureBatchAssociatedWithUserAsync(batch.Id, AuditorId, CancellationToken.None);
            foreach (var task in tasks)
                await repository.InsertOrReplaceTaskAsync(task.Id, task);
            // Lists this batch as active and no batch of another device.
            await repository.ProcessGetActiveBatchesBasicInfoResponse([new CollectableAuditorBatchBasicInfoDto { Id = batch.Id }], new RemoteDeviceBatchesCollectionDto { Ids = [] });
            // Reloads the overview so the new batch shows without synchronizing.
            await ((ProjectOverviewViewModel)App.NavigationPage.RootPage.BindingContext).CheckAndUpdateDataAsync();
        });
    }

    /// <summary>
    /// Back on the overview, the batch is hidden and closed long ago as the server would leave it,
    /// and its tasks cleared as stale, so no synchronization of another test sends them.
    /// </summary>
    private void Remove(CollectableAuditorBatchWithoutTasksDto batch)
    {
        Overview();
        batch.ServerClosedAt = DateTimeOffset.Now.AddDays(-200);
        Repository(async repository =>
        {
            // No active batch, and this batch's id listed among other devices' batches, hides the
            // batch.
            await repository.ProcessGetActiveBatchesBasicInfoResponse([], new RemoteDeviceBatchesCollectionDto { Ids = [batch.Id] });
            await repository.ReplaceBatchAndMarkAsJustUploadedAsync(batch.Id, batch);
            await repository.ClearStaleBatchDataAsync(batch.Id, CancellationToken.None);
            await ((ProjectOverviewViewModel)App.NavigationPage.RootPage.BindingContext).CheckAndUpdateDataAsync();
        });
    }

    /// <summary>
    /// Blocks until the repository's task ends and returns its result.
    /// </summary>
    private ActiveBatchViewModel StoredBatch(CollectableAuditorBatchWithoutTasksDto batch) =>
        phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>().GetActiveBatchViewModelOrDefaultAsync(batch.Id.ToString())).GetAwaiter().GetResult();

    /// <summary>
    /// All the batch's tasks, whatever their state.
    /// </summary>
    private List<TaskBasicInfoViewModel> StoredTasks(string batchId) =>
        phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>().GetActiveBatchViewModelOrDefaultAsync(batchId)).GetAwaiter().GetResult().AllTasks;

    /// <summary>
    /// Ids of the batch's tasks changed since their last upload, as the upload would pick them.
    /// </summary>
    private Guid[] ChangedTasks(CollectableAuditorBatchWithoutTasksDto batch) =>
        phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>().GetTasksLocallyChangedSinceLastUploadAsync(batch.Id)).GetAwaiter().GetResult()
            .Select(a => a.Id).ToArray();

    /// <summary>
    /// Hands the work the repository from the container and waits for it, so each call finishes
    /// before the next screen command.
    /// </summary>
    private void Repository(Func<ILocalAuditorBatchRepository, Task> work) =>
        phone.On(() => work(XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>())).GetAwaiter().GetResult();
}
