/*
 * Computes task statistics for batches in the auditor's batch list and applies server upload
 * results to the local SQLite store. Public methods wrap their work in ExecuteAsync with
 * ensureInitialized set, and the private helpers take the connection that call hands in, so they
 * run inside that same call. Task state counts come from one grouped SQL query whose CASE puts
 * each task in one of three buckets: incomplete, skipped or completed. The list view models
 * combine those counts with facing counts and pending media. Upload results clear the change flag
 * on confirmed tasks and move new free tasks, and their facings, to the ids the server assigned.
 */
using AutoMapper;
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Model;
using Cenovka.ViewModels;
using mikonboard.shared.xapps;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Storage;
using SQLite;
using System.Linq.Expressions;
using System.Reflection;

namespace ZenbeFen.Services;

public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
{
    /// <summary>
    /// Builds the L3 category filter options from the given tasks. As a side effect, it attaches
    /// the active batch to each task and recalculates the task's derived properties. The list
    /// always starts with the no-category option, followed by each distinct non-blank SkuCategoryL3
    /// in first-seen order; matching is exact and case-sensitive. For categories "Dairy", "Bakery",
    /// "Dairy" and "  " the result is the no-category entry, Dairy and Bakery, and all four tasks
    /// are recalculated. A null list yields only the no-category entry.
    /// </summary>
    public List<TaskCategoryViewModel> RecalculateFilteringCategoriesL3(List<TaskBasicInfoViewModel> taskViewModels, ActiveBatchViewModel activeBatchViewModel)
    {
        List<TaskCategoryViewModel> allCategoryViewModels = new List<TaskCategoryViewModel>();

        allCategoryViewModels.Add(new TaskCategoryViewModel()
        {
            CategoryDisplayName = "-- " + _translatorService.GetText("NoCategoryLabelForCategoryFilter") + " --",
            HasEmptyCategoricFilteringValue = true,
        });

        HashSet<string> categoriesFound = new HashSet<string>();
        if (taskViewModels != null)
        {
            foreach (var taskViewModel in taskViewModels)
            {
                if (!string.IsNullOrWhiteSpace(taskViewModel.SkuCategoryL3))
                {
                    // Add returns false for a category already seen, so each category appears
                    // once.
                    if (categoriesFound.Add(taskViewModel.SkuCategoryL3))
                    {
                        allCategoryViewModels.Add(new TaskCategoryViewModel()
                        {
                            CategoryDisplayName = taskViewModel.SkuCategoryL3,
                        });
                    }
                }

                // Runs for every task, including those with a blank category, and the batch is
                // assigned before the recalculation is called.
                taskViewModel.ActiveBatchViewModel = activeBatchViewModel;
                taskViewModel.RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated();
            }
        }

        return allCategoryViewModels;
    }

    /// <summary>
    /// Reads the incomplete bucket of the grouped state query, meaning tasks whose completion
    /// timestamp is null; a batch with no such tasks gives 0.
    /// </summary>
    public async Task<int> GetBatchIncompletedTasksCountAsync(string batchId, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(async (conn, ct) =>
        {
            var taskCountByState = await GetBatchTasksStateStats(conn, batchId);
            return taskCountByState.incomplete;
        }, ensureInitialized: true, caller: nameof(GetBatchIncompletedTasksCountAsync), cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Counts the facing rows stored for the batch, across all its tasks.
    /// </summary>
    public async Task<int> GetBatchCollectedFacingCountAsync(string batchId, CancellationToken cancellationToken = default)
        => await ExecuteAsync(
            (conn, ct) => GetBatchCollectedFacingCount_WithDbMutex(conn, batchId, cancellationToken),
            ensureInitialized: true, caller: nameof(GetBatchCollectedFacingCountAsync), cancellationToken: cancellationToken);

    /// <summary>
    /// The CASE puts every row into exactly one bucket, so the sum of the three buckets equals the
    /// number of task rows in the batch.
    /// </summary>
    public async Task<int> GetBatchTasksCountAsync(string batchId, CancellationToken cancellationToken = default)
        => await ExecuteAsync(async (conn, ct) =>
        {
            var taskCountByState = await GetBatchTasksStateStats(conn, batchId);
            var taskCount = taskCountByState.completed + taskCountByState.incomplete + taskCountByState.skipped;
            return taskCount;
        }, ensureInitialized: true, caller: nameof(GetBatchTasksCountAsync), cancellationToken: cancellationToken);

    /// <summary>
    /// Returns a SQL CASE that buckets a task row aliased CTE: 0 when SerializedCompletedAt is
    /// null, 1 when it is set and CF_WasSkipped is 1, and 2 otherwise. A completed row with
    /// CF_WasSkipped 0 or null therefore falls to 2. The text only works inside a query that gives
    /// the task table the alias CTE.
    /// </summary>
    private static string GetSqlTextForCaseWhenTaskIncompleteAs0SkippedAs1AndCompleteAs2Items()
    {
        return $"case when CTE.{nameof(CollectableTaskEntity.SerializedCompletedAt)} is null" +
               $" then {0} " +
               $" when CTE.{nameof(CollectableTaskEntity.SerializedCompletedAt)} is not null and CTE.{nameof(CollectableTaskEntity.CF_WasSkipped)}=1" +
               $" then {1}" +
               $" else {2} end";
    }

    /// <summary>
    /// The table name sqlite-net uses for the entity: its [Table] name, else the class name.
    /// </summary>
    private static string SqlTableName<T>()
        => typeof(T).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(T).Name;

    /// <summary>
    /// The column name sqlite-net uses for the property the expression selects: its [Column]
    /// name, else the property name. Value-typed properties arrive wrapped in a conversion to
    /// object, which is unwrapped first.
    /// </summary>
    private static string SqlFieldName<T>(Expression<Func<T, object>> field)
    {
        // For a bool property such as WasChangedSinceLastUpload, the lambda body is
        // Convert(a.WasChangedSinceLastUpload), so the operand is taken. A reference-typed
        // property such as Id is already a MemberExpression.
        var body = field.Body is UnaryExpression { NodeType: ExpressionType.Convert } conversion ? conversion.Operand : field.Body;
        // The cast throws InvalidCastException if the expression selects anything other than a
        // member, such as a method call.
        var member = ((MemberExpression)body).Member;
        return member.GetCustomAttribute<ColumnAttribute>()?.Name ?? member.Name;
    }

    /// <summary>
    /// Returns the batch's task counts by state in one round trip. The query groups by the same
    /// CASE it selects, so it returns at most three rows, one per bucket present; buckets with no
    /// tasks are absent and read as 0. The buckets are looked up by the integer values of
    /// TaskCollectionStatus, so Incomplete, Skipped and Completed must equal 0, 1 and 2. Example:
    /// one open task, one skipped and two completed give the rows (0,1), (1,1) and (2,2), and the
    /// result (2, 1, 1).
    /// </summary>
    public async Task<(int completed, int skipped, int incomplete)> GetBatchTasksStateStats(SQLiteAsyncConnection sqliteConnection, string batchId)
    {
        // The batch id goes in as a parameter. Table and column names come from the sqlite-net
        // mapping attributes, so a renamed column stays in step with the query.
        string queryText = $"select {GetSqlTextForCaseWhenTaskIncompleteAs0SkippedAs1AndCompleteAs2Items()} ItemStatus,count(*) ItemCount " +
                           $"from {SqlTableName<CollectableTaskEntity>()} CTE where {SqlFieldName<CollectableTaskEntity>(a => a.AuditorBatchId)}=? " +
                           $"group by {GetSqlTextForCaseWhenTaskIncompleteAs0SkippedAs1AndCompleteAs2Items()}";
        var statResults = await sqliteConnection.QueryAsync<TasksStateStatQueryResultRow>(queryText, batchId);
        var cntCompleted = statResults.FirstOrDefault(a => a.ItemStatus == (int)TaskCollectionStatus.Completed)?.ItemCount ?? 0;
        var cntSkipped = statResults.FirstOrDefault(a => a.ItemStatus == (int)TaskCollectionStatus.Skipped)?.ItemCount ?? 0;
        var cntIncomplete = statResults.FirstOrDefault(a => a.ItemStatus == (int)TaskCollectionStatus.Incomplete)?.ItemCount ?? 0;
        return (cntCompleted, cntSkipped, cntIncomplete);
    }

    /// <summary>
    /// Counts the batch's tasks with no completion timestamp through a LINQ query, which matches
    /// the incomplete bucket of the grouped query.
    /// </summary>
    private async Task<int> GetBatchIncompletedTasksCount_WithDbMutex(SQLiteAsyncConnection sqliteConnection, string batchId, CancellationToken cancellationToken = default)
    =>
        await sqliteConnection.Table<CollectableTaskEntity>().Where(a => a.SerializedCompletedAt == null && a.AuditorBatchId == batchId).CountAsync();

    private async Task<int> GetBatchCollectedFacingCount_WithDbMutex(SQLiteAsyncConnection sqliteConnection, string batchId, CancellationToken cancellationToken = default)
    =>
        await sqliteConnection.Table<CollectableTaskFacingEntity>().Where(a => a.AuditorBatchId == batchId).CountAsync();

    /// <summary>
    /// Counts all task rows of the batch with a single COUNT query.
    /// </summary>
    private async Task<int> GetBatchTasksCountAsync_WithDbMutex(SQLiteAsyncConnection sqliteConnection, string batchId, CancellationToken cancellationToken = default)
    =>
        await sqliteConnection.Table<CollectableTaskEntity>().Where(a => a.AuditorBatchId == batchId).CountAsync();

    /// <summary>
    /// Loads the list view models for active batches: activated on the server, not closed, and not
    /// hidden on the device, where a null hidden flag counts as visible. A null batchIds keeps
    /// every active batch. A list, even an empty one, keeps only the batches whose Id it contains.
    /// Each model then gets its state counts, its facing count and two status flags, at a cost of
    /// two queries and a media lookup per batch.
    /// </summary>
    private async Task<List<CollectableAuditorBatchBasicInfoViewModel>?> GetActiveBatchInfoViewModels_InsideDbMutexTask(SQLiteAsyncConnection conn, List<string>? batchIds = null, CancellationToken cancellationToken = default)
    {
        var entities = await conn.Table<CollectableAuditorBatchEntity>().Where(a => a.SerializedServerClosedAt == null && a.SerializedServerActivatedAt != null && (a.HiddenFromAuditorOnDevice == false || a.HiddenFromAuditorOnDevice == null)).ToListAsync();
        if (batchIds is not null)
        {
            // The id filter runs in memory after all active batches are loaded.
            entities = entities.Where(a => batchIds.Contains(a.Id)).ToList();
        }

        try
        {
            // OrderBy puts batches with a null ServerCompletedAt first, then sorts by earlier
            // start time, then by store name.
            var mapped = _mapper.Map<List<CollectableAuditorBatchBasicInfoViewModel>>(entities)
                .OrderBy(a => a.ServerCompletedAt)
                .ThenBy(a => a.StartTime)
                .ThenBy(a => a.StoreName)
                .ToList();

            foreach (var basicInfoViewModel in mapped)
            {
                var batchId = basicInfoViewModel.Id;
                var taskCountByState = await GetBatchTasksStateStats(conn, batchId);
                basicInfoViewModel.CountOfSkippedTasks = taskCountByState.skipped;
                basicInfoViewModel.CountOfCompletedTasks = taskCountByState.completed;
                basicInfoViewModel.CountOfIncompleteTasks = taskCountByState.incomplete;
                basicInfoViewModel.CollectedFacingCount = await GetBatchCollectedFacingCount_WithDbMutex(conn, batchId, cancellationToken);

                // Both flags below need a server completion time and no local change since the
                // last upload. They differ only in whether media is still pending, so at most one
                // of them is true.
                bool imagesNotUploaded = HasImagesPendingUpload(batchId);
                basicInfoViewModel.ShowTickAndImagesNotUploaded = basicInfoViewModel.ServerCompletedAt.HasValue && !basicInfoViewModel.WasChangedSinceLastUpload & imagesNotUploaded;
                basicInfoViewModel.ShowSyncedBatchTick = basicInfoViewModel.ServerCompletedAt.HasValue && !basicInfoViewModel.WasChangedSinceLastUpload && !imagesNotUploaded;
            }

            return mapped;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Waits for the batch's pending-upload media paths and reports whether there is at least one.
    /// </summary>
    private bool HasImagesPendingUpload(string batchId)
    {
        List<string> pendingMediaFilesToUpload = _localMediaStorage.GetMediaFullPathsFromPendingUploadMediaLocationAsync(batchId).Result;

        return pendingMediaFilesToUpload.Count > 0;
    }

    /// <summary>
    /// Looks up the batch ids associated with the user and loads the active batches among them. A
    /// user with no associations gets an empty list, and a null result from the inner call is also
    /// turned into an empty list.
    /// </summary>
    public async Task<List<CollectableAuditorBatchBasicInfoViewModel>?> GetActiveBatchInfoViewModelsForUserAsync(string userId, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(async (conn, ct) =>
        {
            List<string> batchAssociations = (await conn.Table<UserBatchAssociationEntity>().Where(a => a.UserId == userId).ToListAsync()).Select(a => a.AuditorBatchId).ToList();

            return await GetActiveBatchInfoViewModels_InsideDbMutexTask(conn, batchAssociations, cancellationToken);
        }, ensureInitialized: true, caller: nameof(GetActiveBatchInfoViewModelsForUserAsync), cancellationToken: cancellationToken) ?? new List<CollectableAuditorBatchBasicInfoViewModel>();
    }

    /// <summary>
    /// Creates the tables for every entity type listed below, once, guarded by _isInitialized: the
    /// flag is set only after all tables succeed, and later calls then return at once. If
    /// cancellation stops it between steps, the flag stays false and the next call starts over.
    /// CreateTableAsync on an existing table keeps its data and only adds missing columns.
    /// </summary>
    private async Task EnsureInitialized_InsideDbMutexTask(SQLiteAsyncConnection sqLiteConnection, CancellationToken cancellationToken = default)
    {
        if (_isInitialized) return;
        cancellationToken.ThrowIfCancellationRequested();
        await sqLiteConnection.CreateTableAsync<CollectableAuditorBatchEntity>();
        cancellationToken.ThrowIfCancellationRequested();
        await sqLiteConnection.CreateTableAsync<CollectableTaskEntity>();
        await sqLiteConnection.CreateTableAsync<CollectableTaskFacingEntity>();
        await sqLiteConnection.CreateTableAsync<PromoTypeEntity>();
        await sqLiteConnection.CreateTableAsync<ProjectUnitEntity>();
        await sqLiteConnection.CreateTableAsync<FacingTypeEntity>();
        await sqLiteConnection.CreateTableAsync<FacingLocationEntity>();
        await sqLiteConnection.CreateTableAsync<AreaNameEntity>();
        await sqLiteConnection.CreateTableAsync<AreaIndexEntity>();
        await sqLiteConnection.CreateTableAsync<QualityCodeEntity>();
        await sqLiteConnection.CreateTableAsync<PackageTypeEntity>();
        cancellationToken.ThrowIfCancellationRequested();
        await sqLiteConnection.CreateTableAsync<CountryEntity>();
        await sqLiteConnection.CreateTableAsync<CategoryL3Entity>();
        await sqLiteConnection.CreateTableAsync<CategoryL2Entity>();
        await sqLiteConnection.CreateTableAsync<CategoryL1Entity>();
        await sqLiteConnection.CreateTableAsync<UserBatchAssociationEntity>();
        await sqLiteConnection.CreateTableAsync<SearchableCatalogItemEntity>();

        await sqLiteConnection.CreateTableAsync<Characteristic1Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic2Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic3Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic4Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic5Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic6Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic7Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic8Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic9Entity>();
        await sqLiteConnection.CreateTableAsync<Characteristic10Entity>();
        await sqLiteConnection.CreateTableAsync<CustomCollectableDropdownOptionEntity>();
        await sqLiteConnection.CreateTableAsync<ModuleEntity>();
        await sqLiteConnection.CreateTableAsync<ProductGroupEntity>();


        _isInitialized = true;
    }

    /// <summary>
    /// Clears the change flag of the task whose Id is the Guid in its default hyphenated form, so
    /// stored ids must use that format to match. Exactly one row is expected. Any other count, such
    /// as 0 when no task has that id, is reported to App Center with the section name and the
    /// count, and processing then continues.
    /// </summary>
    private async Task MarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(SQLiteAsyncConnection sqliteConnection, string sectionName, Guid taskId)
    {
        var taskIdStr = taskId.ToString();
        var numberOfUpdatedItems = await sqliteConnection.ExecuteAsync(
            $"update {SqlTableName<CollectableTaskEntity>()} set {SqlFieldName<CollectableTaskEntity>(a => a.WasChangedSinceLastUpload)}=0 where {SqlFieldName<CollectableTaskEntity>(a => a.Id)}=?", taskIdStr);
        if (numberOfUpdatedItems != 1)
        {
            Crashes.TrackError(new InvalidOperationException(sectionName + " - Update WasChangedSinceLastUpload Failed (Guid TaskId)"),
                new Dictionary<string, string>
                {
                    { "TaskId", taskIdStr },
                    {
                        nameof(numberOfUpdatedItems), numberOfUpdatedItems.ToString()
                    }
                });
        }
    }

    /// <summary>
    /// String overload for ids that arrive as text, such as the local ids of free tasks. An id
    /// containing a semicolon or an apostrophe throws instead of updating, which also ends the
    /// caller's remaining loop. A count other than one is reported as in the Guid overload.
    /// </summary>
    private async Task MarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(SQLiteAsyncConnection sqliteConnection, string sectionName, string localDbId)
    {
        if (localDbId.Contains(';') || localDbId.Contains('\'')) throw new InvalidOperationException("Invalid localdbId : " + localDbId);
        var numberOfUpdatedItems = await sqliteConnection.ExecuteAsync(
            $"update {SqlTableName<CollectableTaskEntity>()} set {SqlFieldName<CollectableTaskEntity>(a => a.WasChangedSinceLastUpload)}=0 where {SqlFieldName<CollectableTaskEntity>(a => a.Id)}=?", localDbId);
        if (numberOfUpdatedItems != 1)
        {
            Crashes.TrackError(new InvalidOperationException(sectionName + " - Update WasChangedSinceLastUpload Failed (String TaskId)"),
                new Dictionary<string, string>
                {
                    { "TaskId", localDbId },
                    {
                        nameof(numberOfUpdatedItems), numberOfUpdatedItems.ToString()
                    }
                });
        }
    }

    /// <summary>
    /// Replaces a free task's local id with the server id and clears its change flag in one
    /// statement. The error report checks only this task update. The facing update that follows
    /// runs whether or not a task row matched, and its count is not checked. The report carries
    /// both the server id and the old local id.
    /// </summary>
    private async Task UpdateFreeItemWithServerIdAndMarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(SQLiteAsyncConnection sqliteConnection, string sectionName, string localDbId, System.Guid serverTaskId)
    {
        var taskIdStr = serverTaskId.ToString();
        if (localDbId.Contains(';') || localDbId.Contains('\'')) throw new InvalidOperationException("Invalid localdbId : " + localDbId);
        var numberOfUpdatedItems = await sqliteConnection.ExecuteAsync($"update {SqlTableName<CollectableTaskEntity>()} set {SqlFieldName<CollectableTaskEntity>(a => a.WasChangedSinceLastUpload)}=0,"
                                                                        + $" {SqlFieldName<CollectableTaskEntity>(a => a.Id)}=? where {SqlFieldName<CollectableTaskEntity>(a => a.Id)}=?", serverTaskId.ToString(), localDbId);
        // The task's facings follow it to the server id, as InsertOrReplaceTaskAsync does on the
        // same change of id.
        await sqliteConnection.ExecuteAsync($"update {SqlTableName<CollectableTaskFacingEntity>()} set {SqlFieldName<CollectableTaskFacingEntity>(a => a.TaskDefinitionId)}=?"
                                            + $" where {SqlFieldName<CollectableTaskFacingEntity>(a => a.TaskDefinitionId)}=?", serverTaskId.ToString(), localDbId);
        if (numberOfUpdatedItems != 1)
        {
            Crashes.TrackError(new InvalidOperationException(sectionName + " UpdateFreeItemWithServerIdAndMarkedAsNotChangedSinceLastUploadAsync - Update Failed"),
                new Dictionary<string, string>
                {
                    { "TaskId", taskIdStr },
                    {
                        nameof(numberOfUpdatedItems), numberOfUpdatedItems.ToString()
                    },
                    { "oldLocalDbId", localDbId },
                });
        }
    }

    /// <summary>
    /// Applies the server's answer to a group upload inside one ExecuteAsync call. Each of the four
    /// lists may be null and is then skipped; the lists are processed in the order shown, with one
    /// update per item. Every listed task ends with its change flag cleared, whether the server
    /// accepted or ignored it. New free tasks take the server's id whenever one was returned.
    /// </summary>
    public async Task ProcessGroupUploadOperationV2ResultAsync(GroupUploadOperationV2ResultDto groupUpdateOperationResult, CancellationToken cancellationToken)
    {
        await ExecuteAsync(async (conn, ct) =>
        {
            // confirmed updated task/free items - mark as not changed
            if (groupUpdateOperationResult.ConfirmedUpdatedTasks is not null)
            {
                foreach (var itemId in groupUpdateOperationResult.ConfirmedUpdatedTasks)
                {
                    await MarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(conn, nameof(groupUpdateOperationResult.ConfirmedUpdatedTasks), itemId);
                }
            }

            // confirmed new free item created - store the server id and mark as not changed
            if (groupUpdateOperationResult.ConfirmedNewFreeTasks is not null)
            {
                foreach (var confirmedFreeItemDto in groupUpdateOperationResult.ConfirmedNewFreeTasks)
                {
                    await UpdateFreeItemWithServerIdAndMarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(conn, nameof(groupUpdateOperationResult.ConfirmedNewFreeTasks), confirmedFreeItemDto.LocalDbId, confirmedFreeItemDto.ServerTaskId);
                }
            }

            // updated item ignored but the server considers it non-existent. Mark it as not changed
            if (groupUpdateOperationResult.ExistingTasksIgnoredOnServer is not null)
            {
                foreach (var itemId in groupUpdateOperationResult.ExistingTasksIgnoredOnServer)
                {
                    await MarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(conn, nameof(groupUpdateOperationResult.ExistingTasksIgnoredOnServer), itemId);
                }
            }

            // free item not created on the server - mark as not changed
            if (groupUpdateOperationResult.NewFreeTasksIgnoredOnTheServer is not null)
            {
                foreach (var ignoredFreeItemDto in groupUpdateOperationResult.NewFreeTasksIgnoredOnTheServer)
                {
                    // An ignored free task that still has a server id gets that id, like a
                    // confirmed one. Without a server id it keeps its local id and only has its
                    // change flag cleared.
                    if (ignoredFreeItemDto.ServerTaskId is not null)
                    {
                        await UpdateFreeItemWithServerIdAndMarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(conn, nameof(groupUpdateOperationResult.NewFreeTasksIgnoredOnTheServer), ignoredFreeItemDto.LocalDbId, ignoredFreeItemDto.ServerTaskId.Value);
                    }
                    else
                    {
                        await MarkedAsNotChangedSinceLastUpload_InsideDbMutexTask(conn, nameof(groupUpdateOperationResult.NewFreeTasksIgnoredOnTheServer), ignoredFreeItemDto.LocalDbId);
                    }
                }
            }

        }, ensureInitialized: true, caller: nameof(ProcessGroupUploadOperationV2ResultAsync), cancellationToken: cancellationToken);
    }

    /// <summary>
    /// Marks up to countOfTheTask incomplete tasks of the batch as completed, fills the fields the
    /// batch collects with fixed values, and saves each task. The query has no ORDER BY, so the
    /// tasks are taken in the order SQLite returns them. A batch id not found locally throws before
    /// anything changes.
    /// </summary>
    public async Task GetUncompletedTasksAndComplete(ActiveBatchViewModel activeBatchViewModel, int countOfTheTask, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(async (conn, ct) =>
        {

        var entity = await conn.FindAsync<CollectableAuditorBatchEntity>(activeBatchViewModel.Id);
        if (entity == null)
        {
            throw new InvalidOperationException($"There is no {nameof(ActiveBatchViewModel)} ith id {activeBatchViewModel.Id} ");
        }


        try
        {
            // The screen is kept on for the whole loop and released in the finally block, even if
            // a step throws.
            _screenLockService.EnableKeepScreenOn();

            List<CollectableTaskEntity> collectableTaskEntities = await conn.Table<CollectableTaskEntity>().Where(
                    a => a.AuditorBatchId == activeBatchViewModel.Id && a.SerializedCompletedAt == null).ToListAsync();

            var (facingTypeEntities, facingLocationEntities, promoTypeEntities) =
                await GetFacingTypeLocationAndPromoTypes_InsideDbMutexTask(conn, activeBatchViewModel.Id!);

            // With 3 incomplete tasks and a count of 5, all three are processed; with a count of
            // 2, only the first two are.
            IEnumerable<CollectableTaskEntity> countOfTask = collectableTaskEntities.Count <= countOfTheTask
                ? 
                collectableTaskEntities :
                collectableTaskEntities.Take(countOfTheTask);

            foreach (var taskEntity in countOfTask)
            {
                // The completion and update stamps use the device's local time with its offset. A
                // missing user name is stored as "#N/A".
                taskEntity.CF_CompletedAt = DateTimeOffset.Now;
                taskEntity.CF_CompletedBy = activeBatchViewModel.ActiveUsername ?? "#N/A";
                taskEntity.CF_CompletedByApplicationVersion =
                    activeBatchViewModel.ApplicationVersion;
                taskEntity.CF_LastUpdatedAt = DateTimeOffset.Now;
                taskEntity.CF_LastUpdatedBy = _activeUserInfo.ActiveUsername;
                // The flag is cleared again when an upload result confirms this task.
                taskEntity.WasChangedSinceLastUpload = true;

                // Each setting is compared with true, so a null setting leaves its field
                // unchanged.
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

                // A facing row is added only when facing types exist, and it then takes the first
                // facing location, if any, as well. Each call adds a new facing with a fresh id, so
                // repeated runs accumulate facings for the same task.
                if (activeBatchViewModel.CollectProjectFacingType == true && facingTypeEntities != null && facingTypeEntities.Count > 0)
                {
                    CollectableTaskFacingEntity collectableTaskFacingEntity = new CollectableTaskFacingEntity
                    {
                        Id = Guid.NewGuid().ToString(),
                        TaskDefinitionId = taskEntity.Id,
                        AuditorBatchId = activeBatchViewModel.Id,
                        ProjectFacingTypeId = facingTypeEntities.First().ServerId,
                        ProjectFacingLocationId = facingLocationEntities.FirstOrDefault()?.ServerId,
                        FacingWidth = 5,
                        FacingHeight = 2,
                        FacingDepth = 6,
                        CF_FacingShare = 2.5,
                        CF_FacingTopShare = 4.5,
                        CF_CountOfFacings = 10,
                        CF_TotalStock = 9,
                    };

                    await conn.InsertOrReplaceAsync(collectableTaskFacingEntity);
                }

                // Sets the first promo type and fixed numeric values only when the batch has promo
                // types.
                if (activeBatchViewModel.CollectPromoDetails == true && promoTypeEntities != null && promoTypeEntities.Count > 0)
                {
                    taskEntity.CF_PromoType1Id = promoTypeEntities.First().ServerId;
                    taskEntity.CF_PromoType1NumericValue = 2;
                    taskEntity.CF_PromoType2NumericValue = 150;
                }

                // InsertOrReplace overwrites the existing row by primary key, which saves all the
                // field changes made above.
                await conn.InsertOrReplaceAsync(taskEntity);
            }

            TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
        }
        finally
        {
            _screenLockService.DisableKeepScreenOn();
        }
        }, ensureInitialized: true, caller: nameof(GetUncompletedTasksAndComplete), cancellationToken: cancellationToken);
    }
}
