using ZenbeFen.Services;
using Cenovka.Model;
using Cenovka.ViewModels;
using System.Threading.Tasks;
using SQLite;
using System.Diagnostics;
using mikonboard.shared.xapps;
using Cenovka.CrossStack.Shared.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace
    ZenbeFen.Services;


public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
{
    /// <summary>
    /// Creates countOfTheTask sample tasks for the given batch and marks each one as already
    /// completed and changed since the last upload. With a count of 0 or less the loop does not
    /// run, and only empty lists get inserted. Throws if the batch row is not in the local
    /// database.
    /// </summary>
    public async Task GenerateTasksAndComplete(ActiveBatchViewModel activeBatchViewModel,
        int countOfTheTask, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(async (conn, ct) =>
        {
            var entity = await conn.FindAsync<CollectableAuditorBatchEntity>(activeBatchViewModel.Id);
            if (entity == null)
            {
                throw new InvalidOperationException(
                    $"There is no {nameof(ActiveBatchViewModel)} ith id {activeBatchViewModel.Id} ");
            }

            try
            {
                // Keeps the screen on while the database work runs. The finally block always turns
                // it off again, even when the work throws.
                _screenLockService.EnableKeepScreenOn();

                // The facing types, locations and promo types are loaded once per call, not once
                // per task. They are read inside the same mutex-held callback, using the same
                // connection.
                var (facingTypeEntities, facingLocationEntities, promoTypeEntities) =
                    await GetFacingTypeLocationAndPromoTypes_InsideDbMutexTask(conn, activeBatchViewModel.Id);
                var createdTaskEntities = new List<CollectableTaskEntity>();
                var createdFacingEntities = new List<CollectableTaskFacingEntity>();
                // Starts at 1 so the descriptions read "Free task1", "Free task2" and so on, up to
                // "Free taskN".
                for (var count = 1; count <= countOfTheTask; count++)
                {
                    // The same Guid is used both in the "lgid:"-prefixed Id and in
                    // CF_CreatedByAuditorAppTaskGuid. This ties the local row to the task the app
                    // created.
                    var localId = Guid.NewGuid();
                    var taskEntity = new CollectableTaskEntity
                    {
                        Id = CollectableTaskEntity.LocalGeneratedIdPrefix + localId,
                        CF_Description = "Free task" + count,
                        CF_CreatedByAuditorAppTaskGuid = localId.ToString(),
                        CF_IsCreatedByAuditorApp = true,
                        AuditorBatchId = activeBatchViewModel.Id,
                        CF_CreatedBy = activeBatchViewModel.ActiveUsername ?? "#N/A",
                        CF_CreatedAt = DateTimeOffset.Now,
                        CF_CompletedAt = DateTimeOffset.Now,
                        CF_CompletedBy = activeBatchViewModel.ActiveUsername ?? "#N/A",

                        CF_LastUpdatedAt = DateTimeOffset.Now,
                        CF_LastUpdatedBy = _activeUserInfo.ActiveUsername,
                        CF_CompletedByApplicationVersion = activeBatchViewModel.ApplicationVersion,

                        BatchInsertOrderIndex = int.MaxValue, //Race condition - we do not know the order of the tasks at the moment
                    };

                    // The Collect* flags are nullable, so comparing with true treats null the same
                    // as false.
                    if (activeBatchViewModel.CollectPrice == true )
                    {
                        taskEntity.CF_ActualPrice = 100;
                    }
                    if (activeBatchViewModel.CollectIsPromo == true)
                    {
                        taskEntity.CF_IsPromoPrice = true;
                    }
                    if (activeBatchViewModel.CollectRegularPrice == true)
                    {
                        taskEntity.CF_RegularPrice = 150;
                    }
                    // Only the type list is checked for emptiness. A batch with types but no
                    // locations still gets a facing, with ProjectFacingLocationId set to null.
                    if (activeBatchViewModel.CollectProjectFacingType == true  && 
                        facingTypeEntities != null && facingTypeEntities.Count > 0)
                    {
                        // Every generated facing uses the first type and the first location in the
                        // order the query returned them.
                        var (typeId, locationId) = (facingTypeEntities.First().ServerId, facingLocationEntities.FirstOrDefault()?.ServerId);
                        var collectableTaskFacingEntity = new CollectableTaskFacingEntity
                        {
                            Id = Guid.NewGuid().ToString(),
                            TaskDefinitionId = taskEntity.Id,
                            AuditorBatchId = activeBatchViewModel.Id,
                            ProjectFacingTypeId = typeId,
                            ProjectFacingLocationId = locationId,
                            FacingWidth = 5,
                            FacingHeight = 2,
                            FacingDepth = 6,
                            CF_FacingShare = 2.5,
                            CF_FacingTopShare = 4.5,
                            CF_CountOfFacings = 10,
                            CF_TotalStock = 9,
                        };
                        createdFacingEntities.Add(collectableTaskFacingEntity);
                    }

                    // Uses the last promo type in query order, while the facings use the first
                    // type.
                    if (activeBatchViewModel.CollectPromoDetails == true && 
                        promoTypeEntities != null && promoTypeEntities.Count > 0)
                    {
                        taskEntity.CF_PromoType1Id = promoTypeEntities.Last().ServerId;
                        taskEntity.CF_PromoType1NumericValue = 2;
                        taskEntity.CF_PromoType2NumericValue = 150;
                    }

                    // Without this flag the generated tasks would not count as changed since the
                    // last upload.
                    taskEntity.WasChangedSinceLastUpload = true;
                    createdTaskEntities.Add(taskEntity);
                }

                // Facings are inserted before the tasks they point to through TaskDefinitionId.
                // Both inserts run inside the same mutex-held callback.
                await conn.InsertAllAsync(createdFacingEntities);
                await conn.InsertAllAsync(createdTaskEntities);
                TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
            }
            finally
            {
                _screenLockService.DisableKeepScreenOn();
            }
        }, ensureInitialized: true, caller: nameof(GenerateTasksAndComplete), timeoutInSec: 30,
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Rewrites completed tasks with fixed sample values and marks them completed again. It does
    /// this only when there are more than countOfTheTask completed tasks, and then only for the
    /// first countOfTheTask of them in query order. If the number of completed tasks equals the
    /// count, it only logs.
    /// </summary>
    public async Task GetAndUpdateCompletedTasks(ActiveBatchViewModel activeBatchViewModel,
        int countOfTheTask, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(async (conn, ct) =>
        {
            var entity = await conn.FindAsync<CollectableAuditorBatchEntity>(activeBatchViewModel.Id);
            if (entity == null)
            {
                throw new InvalidOperationException(
                    $"There is no {nameof(ActiveBatchViewModel)} ith id {activeBatchViewModel.Id} ");
            }

            try
            {
                _screenLockService.EnableKeepScreenOn();
                var method = nameof(LocalAuditorBatchRepository) + "." + nameof(GetAndUpdateCompletedTasks);
                var log = mikonboard.shared.xapps.XAppsServiceLocator.Log;
                var sw = Stopwatch.StartNew();

                // Logs the time elapsed since the start, labelled with a stage name, to follow how
                // long each step takes.
                Action<string> time = (stage) =>
                {
                    log.Debug($"{method}- {sw.Elapsed} {stage}");
                };

                time("inside - start");
                var collectableTasks = await conn.Table<CollectableTaskEntity>()
                    .Where(a => a.AuditorBatchId == activeBatchViewModel.Id && a.SerializedCompletedAt != null)
                    .ToListAsync();
                if (collectableTasks.Count > countOfTheTask)
                {
                    time("checkpoint 1");
                    // Take is deferred. tasksToUpdate re-enumerates the same list that was already
                    // loaded, so the objects changed in the loop are the same ones passed to
                    // UpdateAllAsync.
                    var tasksToUpdate = collectableTasks.Take(countOfTheTask);
                    
                    foreach (var taskToUpdate in tasksToUpdate)
                    {
                        taskToUpdate.CF_Description = "item";
                        taskToUpdate.CF_ActualPrice = 100;
                        taskToUpdate.CF_IsPromoPrice = false;
                        taskToUpdate.CF_RegularPrice = 150;

                        taskToUpdate.CF_PromoType1Id = null;
                        taskToUpdate.CF_PromoType1NumericValue = 2;
                        taskToUpdate.CF_PromoType2NumericValue = 150;

                        // Completed again after all fields are set, and flagged so that the next
                        // upload sends the new values.
                        taskToUpdate.CF_CompletedAt = DateTimeOffset.Now;
                        taskToUpdate.CF_CompletedBy = activeBatchViewModel.ActiveUsername ?? "#N/A";
                        taskToUpdate.CF_CompletedByApplicationVersion = activeBatchViewModel.ApplicationVersion;
                        taskToUpdate.CF_LastUpdatedAt = DateTimeOffset.Now;
                        taskToUpdate.CF_LastUpdatedBy = _activeUserInfo.ActiveUsername;
                        taskToUpdate.WasChangedSinceLastUpload = true;
                    }

                    time("checkpoint 2");
                    await conn.UpdateAllAsync(tasksToUpdate);
                    time("FINISH");
                }
                else
                {
                    time("not enough tasks to complete");
                }

                // Runs on both paths, including when too few tasks were found and nothing was
                // updated.
                TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
            }
            finally
            {
                _screenLockService.DisableKeepScreenOn();
            }
        }, ensureInitialized: true, caller: nameof(GetAndUpdateCompletedTasks), timeoutInSec: 30,
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Sets WasChangedSinceLastUpload on every completed task of the batch, so that all of them
    /// count as changed since the last upload. Tasks without SerializedCompletedAt are left as they
    /// are.
    /// </summary>
    public async Task ForceAllItemsToBeSynchronizedForCurrentBatch(ActiveBatchViewModel activeBatchViewModel,
        CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(async (conn, ct) =>
        {
            var entity = await conn.FindAsync<CollectableAuditorBatchEntity>(activeBatchViewModel.Id);
            if (entity == null)
            {
                throw new
                    InvalidOperationException($"There is no {nameof(ActiveBatchViewModel)} ith id {activeBatchViewModel.Id} ");
            }

            try
            {
                _screenLockService.EnableKeepScreenOn();

                var collectableTasks = await conn.Table<CollectableTaskEntity>()
                    .Where(a => a.AuditorBatchId == activeBatchViewModel.Id && a.SerializedCompletedAt != null)
                    .ToListAsync();
                foreach (var cte in collectableTasks)
                {
                    cte.WasChangedSinceLastUpload = true;
                }

                await conn.UpdateAllAsync(collectableTasks);
            }
            finally
            {
                _screenLockService.DisableKeepScreenOn();
            }
        }, ensureInitialized: true, caller: nameof(ForceAllItemsToBeSynchronizedForCurrentBatch), timeoutInSec: 30,
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Marks every open task of the batch as skipped and completed, then completes the batch. All
    /// of them are flagged as changed since the last upload, so the next synchronization sends
    /// them.
    /// </summary>
    public async Task SkipAllUncompletedTasksAndCompleteTheBatch(ActiveBatchViewModel activeBatchViewModel,
        CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(async (conn, ct) =>
        {
            var batchEntity = await conn.FindAsync<CollectableAuditorBatchEntity>(activeBatchViewModel.Id);
            if (batchEntity == null)
            {
                throw new
                    InvalidOperationException($"There is no {nameof(ActiveBatchViewModel)} with id {activeBatchViewModel.Id} ");
            }

            try
            {
                _screenLockService.EnableKeepScreenOn();

                var completedAt = DateTimeOffset.Now;
                var completedBy = activeBatchViewModel.ActiveUsername ?? "#N/A";

                var uncompletedTasks = await conn.Table<CollectableTaskEntity>()
                    .Where(a => a.AuditorBatchId == activeBatchViewModel.Id && a.SerializedCompletedAt == null)
                    .ToListAsync();
                foreach (var taskEntity in uncompletedTasks)
                {
                    taskEntity.CF_WasSkipped = true;
                    taskEntity.CF_CompletedAt = completedAt;
                    taskEntity.CF_CompletedBy = completedBy;
                    taskEntity.CF_CompletedByApplicationVersion = activeBatchViewModel.ApplicationVersion;
                    taskEntity.CF_LastUpdatedAt = completedAt;
                    taskEntity.CF_LastUpdatedBy = _activeUserInfo.ActiveUsername;
                    taskEntity.WasChangedSinceLastUpload = true;
                }

                await conn.UpdateAllAsync(uncompletedTasks);

                batchEntity.CF_CompletedAt = completedAt;
                batchEntity.CF_CompletedBy = completedBy;
                batchEntity.WasChangedSinceLastUpload = true;
                await conn.UpdateAsync(batchEntity);

                // The view model gets the same completion, so a later save of the batch keeps it.
                activeBatchViewModel.CF_CompletedAt = completedAt;
                activeBatchViewModel.CF_CompletedBy = completedBy;
                activeBatchViewModel.WasChangedSinceLastUpload = true;

                TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
            }
            finally
            {
                _screenLockService.DisableKeepScreenOn();
            }
        }, ensureInitialized: true, caller: nameof(SkipAllUncompletedTasksAndCompleteTheBatch), timeoutInSec: 30,
            cancellationToken: cancellationToken);
    }

    //Note: indexes information is here https://www.sqlite.org/indexes.html
    public async Task<int> CreateBatchIdIndexAsync(CancellationToken cancellationToken = default)
    {
        // Creates indexes on the batch and task foreign-key columns used by the Where filters in
        // this class. The return value is the sum of what each CreateIndexAsync returned.
        return await ExecuteAsync(async (conn, ct) =>
        {
            int result = 0;

            result += await conn.CreateIndexAsync("IX_Task_AuditorBatchId", "CollectableTaskEntity", "AuditorBatchId");
            // The composite index has AuditorBatchId first, so it covers queries that filter by
            // batch alone as well as queries that filter by batch and changed flag.
            result += await conn.CreateIndexAsync("IX_Task_AuditorBatchId_WasChangedSinceLastUpload", "CollectableTaskEntity",
                new[] { "AuditorBatchId" ,"WasChangedSinceLastUpload"});

            result += await conn.CreateIndexAsync("IX_Facing_AuditorBatchId", "CollectableTaskFacingEntity", "AuditorBatchId");
            result += await conn.CreateIndexAsync("IX_Facing_TaskDefinitionId", "CollectableTaskFacingEntity", "TaskDefinitionId");

            return result;
        }, ensureInitialized: true, caller: nameof(CreateBatchIdIndexAsync), timeoutInSec: 30,
            cancellationToken: cancellationToken);
    }

    /// <summary>
    /// One row of a status-and-count query result. The property names must match the column names
    /// of that query.
    /// </summary>
    public class TasksStateStatQueryResultRow
    {
        public int ItemStatus { get; set; }
        public int ItemCount { get; set; }
    }

    /// <summary>
    /// Expects to be called inside an ExecuteAsync callback that already holds the database mutex.
    /// It does not take the mutex itself.
    /// </summary>
    private async Task<(List<FacingTypeEntity> facingTypeEntities, List<FacingLocationEntity> facingLocationEntities,
        List<PromoTypeEntity> promoTypeEntities)> GetFacingTypeLocationAndPromoTypes_InsideDbMutexTask(
        SQLiteAsyncConnection sqliteConnection, string batchId)
    {
        var facingTypeEntities = await sqliteConnection.Table<FacingTypeEntity>().Where(a => a.BatchId == batchId)
            .ToListAsync();
        var facingLocationEntities = await sqliteConnection.Table<FacingLocationEntity>()
            .Where(a => a.BatchId == batchId).ToListAsync();
        var promoTypeEntities = await sqliteConnection.Table<PromoTypeEntity>().Where(a => a.BatchId == batchId)
            .ToListAsync();
        return (facingTypeEntities, facingLocationEntities, promoTypeEntities);
    }

    /// <summary>
    /// Lists batches whose requested closing time on the server is set and is earlier than 180 days
    /// ago. Batches with no closing time are never included.
    /// </summary>
    public async Task<List<AuditorBatchBasicInfoAndLocalDataDto>> GetStaleUploadedDataBatchesAsync(
        CancellationToken cancellationToken = default)
    {
        // The cutoff is computed once, before the callback, so the query uses a fixed instant.
        var earliestClosingTimeWhenDataIsConsideredStale = GetEarliestClosingTimeWhenDataIsConsideredStale();
        var candidateBatches = await ExecuteAsync(async (conn, ct) =>
        {
            // Get batches where closing time is less than (older than) earliestClosingTimeWhenDataIsConsideredStale.
            // The closing time is stored as text, so it is compared in memory after the query.
            var oldBatches = (await conn.Table<CollectableAuditorBatchEntity>()
                .Where(b => b.SerializedServerClosedAt != null)
                .ToListAsync())
                .Where(b => b.ServerClosedAt != null &&
                            b.ServerClosedAt < earliestClosingTimeWhenDataIsConsideredStale)
                .ToList();

            return _mapper.Map<List<AuditorBatchBasicInfoAndLocalDataDto>>(oldBatches);
        }, ensureInitialized: true, caller: nameof(GetStaleUploadedDataBatchesAsync), timeoutInSec: 30,
            cancellationToken: cancellationToken) ?? new List<AuditorBatchBasicInfoAndLocalDataDto>();
        return candidateBatches;
    }

    /// <summary>
    /// Deletes all child rows of one stale batch and returns a count per entity name. The result
    /// has "Accepted" on success, or "Failed" with a reason. The batch row itself is not deleted.
    /// </summary>
    public async Task<Dictionary<string, string>> ClearStaleBatchDataAsync(Guid id
        , CancellationToken cancellationToken)
    {
        // The cutoff is computed again, independently of any earlier listing call. A batch that
        // has just crossed the 180-day line can therefore be rejected here.
        var earliestClosingTimeWhenDataIsConsideredStale = GetEarliestClosingTimeWhenDataIsConsideredStale();
        var deletedEntityCounts = await ExecuteAsync(async (conn, ct) =>
        {
            return await ClearStaleBatchDataItemsAsync(conn, id, earliestClosingTimeWhenDataIsConsideredStale);
        }, ensureInitialized: true, caller: nameof(ClearStaleBatchDataAsync),
            timeoutInSec: 30,
            cancellationToken: cancellationToken) ?? new Dictionary<string, string>();
        return deletedEntityCounts;

        // Helper method to clear stale batch data (InsideDbMutex)
        async Task<Dictionary<string, string>> ClearStaleBatchDataItemsAsync(SQLiteAsyncConnection conn, 
             Guid batchId, DateTimeOffset closingTimeLessThanThis)
        {
            var returnVal = new Dictionary<string, string>();
            try
            {
                //Note: this batch might be missing
                // Verify the batch is stale - has a closing time older than closingTimeLessThanThis
                var batchIdString = batchId.ToString();
                var batch = await conn.Table<CollectableAuditorBatchEntity>()
                    .Where(b => b.Id == batchIdString).Take(1).ToListAsync();

                // A missing batch is reported in the result rather than thrown, so the caller can
                // go on with other batches.
                if (batch.Count == 0)
                {
                    returnVal["Failed"] = $"Batch {batchId} not found";
                    return returnVal;
                }

                var oneBatchId = batch[0].Id;

                //Note: paranoic check verify the batch is stale!!
                if (!batch[0].ServerClosedAt.HasValue || 
                    batch[0].ServerClosedAt.Value >=
                    closingTimeLessThanThis)
                {
                    // Re-checks staleness against the cutoff before anything is deleted, even if
                    // the caller already filtered. The message prints ServerLastGeneratedOrUpdatedAt,
                    // not the closing time.
                    returnVal["Failed"] = 
                        $"ClearStaleBatchDataItemsAsync was called for batch {oneBatchId} that is not stale {batch[0].ServerLastGeneratedOrUpdatedAt}";
                    return returnVal;
                }

                // Child rows (facings) are deleted before the task rows they belong to.
                var facingsToDelete = await conn.Table<CollectableTaskFacingEntity>()
                    .Where(f => f.AuditorBatchId == oneBatchId).ToListAsync();
                returnVal[nameof(CollectableTaskFacingEntity)] = facingsToDelete.Count.ToString();

                await conn.DeleteAllAsync(facingsToDelete);

                var tasksToDelete = await conn.Table<CollectableTaskEntity>()
                    .Where(f => f.AuditorBatchId == oneBatchId).ToListAsync();
                returnVal[nameof(CollectableTaskEntity)] = tasksToDelete.Count.ToString();

                // The deletes are separate calls with no transaction around them. If one fails,
                // the rows already deleted stay deleted and the exception text goes into "Failed".
                // The counts recorded before the failure stay in the result.
                await conn.DeleteAllAsync(tasksToDelete);

                returnVal["Accepted"] = "1";
            }
            catch (Exception ex)
            {
                Console.WriteLine($"ClearStaleBatchDataItemsAsync failed for batch {batchId}: {ex.ToString()}");
                // The exception is not rethrown. A failure shows only as a "Failed" entry next to
                // any counts added before it.
                returnVal["Failed"] = ex.ToString();
            }
            
            return returnVal;
        }
    }

    private DateTimeOffset GetEarliestClosingTimeWhenDataIsConsideredStale()
    {
        // Example: if the current time is the 200th day of a year, the cutoff is the 20th day.
        // Only closing times strictly before that cutoff count as stale.
        return DateTimeOffset.Now.AddDays(-DaysUntilDataIsConsideredStale);
    }

    /// <summary>
    /// Does the same checks as ClearStaleBatchDataAsync and reports the same keys, but only counts
    /// rows and deletes nothing. This lets the caller preview what a clear would remove.
    /// </summary>
    public async Task<Dictionary<string, string>> GetBatchDataSummaryAsync(Guid id
        , CancellationToken cancellationToken)
    {
        var earliestClosingTimeWhenDataIsConsideredStale = GetEarliestClosingTimeWhenDataIsConsideredStale();
        var itemCounts = await ExecuteAsync(async (conn, ct) =>
        {
            return await GetBatchItemCountsAsync(conn, id, earliestClosingTimeWhenDataIsConsideredStale);
        }, ensureInitialized: true, caller: nameof(GetBatchDataSummaryAsync), timeoutInSec: 30,
                cancellationToken: cancellationToken) ?? new Dictionary<string, string>();
        return itemCounts;



        // Helper method to get batch item counts (InsideDbMutex)
        async Task<Dictionary<string, string>> GetBatchItemCountsAsync(SQLiteAsyncConnection conn,
            Guid batchId, DateTimeOffset closingTimeLessThanThis)
        {
            var returnVal = new Dictionary<string, string>();
            
            try
            {
                //Note: this batch might be missing
                // Verify the batch is stale - has a closing time older than closingTimeLessThanThis
                var batchIdString = batchId.ToString();
                // Batch ids are stored as strings, so the Guid is converted to a string before
                // comparing.
                var batch = await conn.Table<CollectableAuditorBatchEntity>()
                    .Where(b => b.Id == batchIdString).Take(1).ToListAsync();

                if (batch.Count == 0)
                {
                    returnVal["Failed"] = $"Batch {batchId} not found";
                    return returnVal;
                }

                //Note: paranoic check verify the batch is stale!!
                if (!batch[0].ServerClosedAt.HasValue ||
                    batch[0].ServerClosedAt.Value >= closingTimeLessThanThis)
                {
                    // The message names the clear method even though this is the count path.
                    returnVal["Failed"] =
                        $"ClearStaleBatchDataItemsAsync was called for batch that is not stale {batch[0].ServerLastGeneratedOrUpdatedAt}";
                    return returnVal;
                }

                // Count facings
                var facingsCount = await conn.Table<CollectableTaskFacingEntity>()
                    .Where(f => f.AuditorBatchId == batchIdString).CountAsync();
                returnVal[nameof(CollectableTaskFacingEntity)] = facingsCount.ToString();

                // Count tasks
                var tasksCount = await conn.Table<CollectableTaskEntity>()
                    .Where(f => f.AuditorBatchId == batchIdString).CountAsync();
                returnVal[nameof(CollectableTaskEntity)] = tasksCount.ToString();

                returnVal["Accepted"] = "1";
            }
            catch (Exception ex)
            {
                Console.WriteLine($"GetBatchItemCountsAsync failed for batch {batchId}: {ex}");
                returnVal["Failed"] = ex.ToString();
            }

            return returnVal;
        }
    }
}
