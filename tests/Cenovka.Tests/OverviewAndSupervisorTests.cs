/*
 * Drives the signed-in app through the shared Phone fixture and checks the batch overview,
 * supervisor mode, the clearing of old batches and the upload flag on changed tasks. Each test
 * first seeds batches for a second user through StoreFromServer, which calls the same repository
 * methods a sync does. It then acts on the UI with phone.Run commands and reads results back
 * through the repository on the app's UI thread. All tests in the "phone" collection share one
 * running app and one store, so the tests that turn supervisor mode on turn it off again in a
 * finally block.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using mikonboard.shared.xapps;
using ZenbeFen.Services;

namespace Cenovka.Tests;

/// <summary>
/// The batch overview and supervisor mode. Batches of another user are stored the way a sync of that
/// user stores them (SynchronizationService's repository calls), under ids of this file's own.
/// </summary>
[Collection("phone")]
public class OverviewAndSupervisorTests(Phone phone)
{
    /// <summary>
    /// A user id other than the one SignIn logs in as, so batches stored under it must stay out of
    /// the normal overview.
    /// </summary>
    private const string OtherUserId = "5e2e0000-0000-4000-8000-000000000009";
    /// <summary>
    /// Fixed ids, so every test seeds the same three batches; TaskId derives each task's id from
    /// them.
    /// </summary>
    private static readonly Guid ActiveBatch = new("0e1e0000-0000-4000-8000-00000000a001");
    private static readonly Guid StaleBatch = new("0e1e0000-0000-4000-8000-00000000a002");
    private static readonly Guid RecentlyClosedBatch = new("0e1e0000-0000-4000-8000-00000000a003");

    [Fact]
    public void A_signed_in_user_sees_the_batches_a_sync_stored_for_them_and_not_another_users()
    {
        StoreFromServer(ActiveBatch, "Other user's shelf check", closedAt: null);
        phone.SignIn();
        phone.Run("menu");
        phone.Run("tap Synchronize");
        // Going back from the sync page returns to the overview, whose text is checked below.
        var overview = phone.Run("back");

        Assert.Contains("[label] auditor01", overview);
        Assert.Contains("Full check: prices, promo, facings, photos", overview);
        Assert.Contains("Presence and EAN check", overview);
        Assert.DoesNotContain("Other user's shelf check", overview);
        // The repository still holds the batch for the other user, so its absence above comes from
        // filtering; exactly one id is expected, so at this point no other active batch may be
        // stored for that user.
        var othersOverview = Repository(r => r.GetActiveBatchInfoViewModelsForUserAsync(OtherUserId));
        Assert.Equal(new[] { ActiveBatch.ToString() }, othersOverview.Select(b => b.Id));
        // StoreFromServer stores two tasks per batch and none has been worked on, hence 2.
        Assert.Equal(2, othersOverview[0].CountOfIncompleteTasks);
    }

    [Fact]
    public void The_code_of_the_day_turns_supervisor_mode_on_for_every_users_batches_and_cancel_turns_it_off()
    {
        StoreFromServer(ActiveBatch, "Other user's shelf check", closedAt: null);
        phone.SignIn();
        // Today's code is asked of the app's own service on its UI thread; code + 1 below is
        // therefore a wrong code.
        var code = phone.On(() => XAppsServiceLocator.Resolve<ISupervisorCodeService>().GetSupervisorCodeForToday(DateTimeOffset.Now));
        try
        {
            OpenSupervisorMode();
            phone.Run($"type SupervisorCode {code + 1}");
            var wrong = phone.Run("tap Verify");
            Assert.Contains("*** alert: Error - Sorry, this PIN is incorrect.", wrong);
            phone.Run("answer Close");
            // A rejected PIN must leave the session flag off.
            Assert.False(InSupervisorMode());

            phone.Run($"type SupervisorCode {code}");
            Assert.Contains("[button CancelSupervisorMode]", phone.Run("tap Verify"));
            var overview = phone.Run("back");
            // In supervisor mode the user label gains a trailing asterisk, and the overview lists
            // the other user's batch as well.
            Assert.Contains("[label] auditor01*", overview);
            Assert.Contains("Other user's shelf check", overview);
            Assert.Contains("Full check: prices, promo, facings, photos", overview);

            // Cancelling on the supervisor page shows Verify again, and the overview drops both
            // the asterisk and the other user's batch.
            OpenSupervisorMode();
            Assert.Contains("[button Verify]", phone.Run("tap CancelSupervisorMode"));
            overview = phone.Run("back");
            Assert.Contains("[label] auditor01", overview);
            Assert.DoesNotContain("auditor01*", overview);
            Assert.DoesNotContain("Other user's shelf check", overview);
        }
        finally
        {
            // Resets the session flag directly even when an assertion failed, because the other
            // tests in the collection share this app.
            LeaveSupervisorMode();
        }
    }

    [Fact]
    public void Clear_old_batches_asks_then_clears_only_batches_closed_more_than_180_days_ago()
    {
        // One day past the stale limit and one day short of it, so the two closed batches fall on
        // either side of the boundary; the active batch has no closing date at all.
        StoreFromServer(StaleBatch, "Old closed check", closedAt: DateTimeOffset.Now.AddDays(-LocalAuditorBatchRepository.DaysUntilDataIsConsideredStale - 1));
        StoreFromServer(RecentlyClosedBatch, "Recently closed check", closedAt: DateTimeOffset.Now.AddDays(-LocalAuditorBatchRepository.DaysUntilDataIsConsideredStale + 1));
        StoreFromServer(ActiveBatch, "Other user's shelf check", closedAt: null);
        // The repository's own stale query is checked before the UI runs, so the UI step below is
        // known to act on exactly this set.
        var stale = Repository(r => r.GetStaleUploadedDataBatchesAsync()).Select(b => b.Id).ToList();
        Assert.Contains(StaleBatch, stale);
        Assert.DoesNotContain(RecentlyClosedBatch, stale);
        Assert.DoesNotContain(ActiveBatch, stale);

        phone.SignIn();
        try
        {
            OpenSupervisorMode();
            phone.Run($"type SupervisorCode {phone.On(() => XAppsServiceLocator.Resolve<ISupervisorCodeService>().GetSupervisorCodeForToday(DateTimeOffset.Now))}");
            phone.Run("tap Verify");
            // Clearing must warn before it deletes; answering No must leave the stale batch's two
            // tasks in place.
            Assert.Contains("*** alert: Warning: Data deletion", phone.Run("tap ClearOldBatches"));
            phone.Run("answer No");
            Assert.Equal(2, TaskCount(StaleBatch));

            phone.Run("tap ClearOldBatches");
            phone.Run("answer Yes");
            // After Yes only the stale batch loses its tasks; the recently closed batch and the
            // active batch keep both of theirs.
            Assert.Equal(0, TaskCount(StaleBatch));
            Assert.Equal(2, TaskCount(RecentlyClosedBatch));
            Assert.Equal(2, TaskCount(ActiveBatch));
        }
        finally
        {
            LeaveSupervisorMode();
            // Besides resetting the flag, steps back off the supervisor page.
            phone.Run("back");
        }
    }

    [Fact]
    public async Task A_changed_task_is_flagged_for_upload_until_the_server_confirms_it()
    {
        StoreFromServer(ActiveBatch, "Other user's shelf check", closedAt: null);
        var taskId = TaskId(ActiveBatch, 1);

        await phone.On(async () =>
        {
            var repository = XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>();
            var batch = await repository.GetActiveBatchViewModelOrDefaultAsync(ActiveBatch.ToString());
            var task = await repository.GetTaskViewModelAsync(batch.AllTasks.Single(t => t.Id == taskId), batch);
            // Changing the actual price and saving it through the batch must mark just this task
            // as changed since the last upload.
            task.CF_ActualPrice = 1990;
            await batch.UpdateChangedTaskInLocalRepositoryAsync(task);
        });
        Assert.Equal(new[] { taskId }, Repository(r => r.GetTasksLocallyChangedSinceLastUploadAsync(ActiveBatch)).Select(t => t.Id.ToString()));

        // Feeds the repository an upload result that lists this task as confirmed; afterwards no
        // task of the batch may still be flagged.
        await phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>()
            .ProcessGroupUploadOperationV2ResultAsync(new GroupUploadOperationV2ResultDto { ConfirmedUpdatedTasks = { new Guid(taskId) } }));
        Assert.Empty(Repository(r => r.GetTasksLocallyChangedSinceLastUploadAsync(ActiveBatch)));
    }

    /// <summary>
    /// Runs the query on the app's UI thread through phone.On, which returns the query's task, then
    /// blocks the test thread until that task completes.
    /// </summary>
    private T Repository<T>(Func<ILocalAuditorBatchRepository, Task<T>> query) =>
        phone.On(() => query(XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>())).GetAwaiter().GetResult();

    private int TaskCount(Guid batchId) => Repository(r => r.GetBatchTasksCountAsync(batchId.ToString()));

    /// <summary>
    /// Keeps the batch id without its last four characters, then appends its last character, "b"
    /// and a two-digit index: ActiveBatch with index 1 gives 0e1e0000-0000-4000-8000-000000001b01.
    /// That is still 36 characters of valid hex, so new Guid accepts it, and tasks of the three
    /// batches differ by that last character.
    /// </summary>
    private static string TaskId(Guid batchId, int index) => $"{batchId.ToString()[..^4]}{batchId.ToString()[^1]}b{index:00}";

    /// <summary>Stores the batch and its two tasks for the other user as a sync does, fresh each time.</summary>
    private void StoreFromServer(Guid batchId, string basketName, DateTimeOffset? closedAt)
    {
        // Created, activated and started a year ago, with the requested end a year ahead; only
        // ServerClosedAt varies between callers.
        var batch = new CollectableAuditorBatchWithoutTasksDto
        {
            Id = batchId,
            ProjectId = new Guid("9a0e0000-0000-4000-8000-000000000001"),
            ProjectName = "Spring price check 2025",
            BasketName = basketName,
            StoreName = "FreshMart Kolin",
            StoreAddress = "Karlovo namesti 1, 280 02 Kolin",
            StoreRegion = "Stredocesky",
            ServerCreatedAt = DateTimeOffset.Now.AddYears(-1),
            ServerActivatedAt = DateTimeOffset.Now.AddYears(-1),
            StartTime = DateTimeOffset.Now.AddYears(-1),
            RequestedEndTime = DateTimeOffset.Now.AddYears(1),
            ServerClosedAt = closedAt,
            ServerLastGeneratedOrUpdatedAt = DateTimeOffset.Now.AddYears(-1),
        };
        // Two tasks, indexed 1 and 2, each with its own EAN and insert order; this is why the
        // tests count two tasks per batch.
        var tasks = Enumerable.Range(1, 2).Select(i => new CollectableTaskDto
        {
            Id = new Guid(TaskId(batchId, i)),
            AuditorBatchId = batchId,
            SkuDescription = $"Mineral water {i} l",
            SkuPrimaryEan = $"859400120000{i}",
            SkuExpectedPrice = 1490,
            BatchInsertOrderIndex = i,
            ServerTimestampDataOrDefinitionLastUpdatedAt = DateTimeOffset.Now.AddYears(-1),
        }).ToList();
        phone.On(async () =>
        {
            var repository = XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>();
            // Associates the batch with the other user, then writes the batch and its two tasks;
            // the whole sequence is awaited synchronously on the UI thread.
            await repository.EnsureBatchAssociatedWithUserAsync(batchId, OtherUserId, CancellationToken.None);
            await repository.ReplaceBatchAndMarkAsJustUploadedAsync(batchId, batch);
            await repository.ReplaceTasksAndMarkAsJustUploadedInATransactionAsync(batchId, tasks, CancellationToken.None);
        }).GetAwaiter().GetResult();
    }

    private void OpenSupervisorMode()
    {
        phone.Run("menu");
        phone.Run("tap SupervisorMode");
    }

    /// <summary>
    /// Reads the session's flag on the UI thread; LeaveSupervisorMode sets it false through the
    /// setter interface without going through the page.
    /// </summary>
    private bool InSupervisorMode() => phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSession>().IsInSupervisorMode);

    private void LeaveSupervisorMode() => phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSessionSetter>().IsInSupervisorMode = false);
}
