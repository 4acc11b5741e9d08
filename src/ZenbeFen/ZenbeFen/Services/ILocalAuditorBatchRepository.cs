/*
 * Declares the contract for a local store of auditor batches and their tasks. Callers read batches
 * and tasks changed since the last upload, write the server's results back, and mark items as just
 * uploaded. It also maps stored entities to and from view models, counts tasks per batch, and
 * clears or summarizes stale batch data. Many lookups come as Guid and string overloads for the
 * same id. Every Task-returning member accepts a CancellationToken.
 */
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.ViewModels;

namespace ZenbeFen.Services;

/// <summary>
/// Extends IDisposable, so whoever creates an instance is expected to call Dispose when finished
/// with it.
/// </summary>
public interface ILocalAuditorBatchRepository : IDisposable
{
    /// <summary>
    /// Null is an allowed value, so callers must handle it before comparing timestamps.
    /// </summary>
    Nullable<DateTimeOffset> LastUpdateOfTaskOrBatch { get; }

    #region Synchronization methods

    /// <summary>
    /// Returns batch info with local data for upload; the MarkBatchAsJustUploadedAsync and
    /// ReplaceBatchAndMarkAsJustUploadedAsync members take a batch id to record the upload
    /// afterwards.
    /// </summary>
    Task<List<CollectableAuditorBatchBasicInfoAndLocalDataDto>>
        GetDataForBatchesLocallyChangedSinceLastUploadAsync(CancellationToken cancellationToken = default);


    Task<List<AuditorBatchBasicInfoAndLocalDataDto>>
        GetBasicInfoForAllBatchesAsync(CancellationToken cancellationToken = default);


    /// <summary>
    /// Scoped to one batch, addressed by Guid only.
    /// </summary>
    Task<List<CollectableTaskDataDto>>
        GetTasksLocallyChangedSinceLastUploadAsync(Guid batchId, CancellationToken cancellationToken = default);


    /// <summary>
    /// The DTO carries no tasks, so a batch's tasks are written separately through the task members
    /// below.
    /// </summary>
    Task ReplaceBatchAndMarkAsJustUploadedAsync(
        Guid id,
        CollectableAuditorBatchWithoutTasksDto dto,
        CancellationToken cancellationToken = default);

    Task MarkBatchAsJustUploadedAsync(
        Guid batchId,
        CancellationToken cancellationToken = default);


    Task InsertOrReplaceTaskAsync(
        Guid id,
        CollectableTaskDto updatedDto,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Keyed by a local database id string rather than the Guid that InsertOrReplaceTaskAsync
    /// takes.
    /// </summary>
    Task UpdateTaskCreatedLocallyAfterSyncWithServerAsync(string localDbId,
        CollectableTaskDto updatedDto,
        CancellationToken cancellationToken = default);


    /// <summary>
    /// The token has no default here, so every caller must pass one; the replacement and the upload
    /// mark are named as one transaction.
    /// </summary>
    Task ReplaceTasksAndMarkAsJustUploadedInATransactionAsync(Guid batchId,
        List<CollectableTaskDto> tasksChangesAfter,
        CancellationToken cancellationToken);

    #endregion

    Task<CollectableAuditorBatchWithTasksDto> GetBatchesChangedSinceLastUploadAsync(CancellationToken cancellationToken = default);


    /// <summary>
    /// Both confirm members take the id as a string and return a bool outcome the caller must
    /// check.
    /// </summary>
    Task<bool> ConfirmTaskUploadedAsync(string id, CancellationToken cancellationToken = default);

    Task<bool> ConfirmBatchUploadedAsync(string id, CancellationToken cancellationToken = default);


    Task CheckAndUpdateBatchEntityFromViewModelAsync(ActiveBatchViewModel activeBatchViewModel,
        CancellationToken cancellationToken = default);

    Task CheckAndUpdateTaskEntityFromViewModelAsync(TaskViewModel taskViewModel,
        CancellationToken cancellationToken = default);


    /// <summary>
    /// The token is required, unlike most members of this interface.
    /// </summary>
    Task EnsureBatchAssociatedWithUserAsync(Guid batchId, string userId, CancellationToken cancellationToken);

    /// <summary>
    /// Takes the server's basic batch list and the remote device batch collection together, so both
    /// must be fetched before calling.
    /// </summary>
    Task ProcessGetActiveBatchesBasicInfoResponse(
        List<CollectableAuditorBatchBasicInfoDto> collectableAuditorBatchBasicInfoDtos,
        RemoteDeviceBatchesCollectionDto remoteDeviceBatches,
        CancellationToken cancellationToken = default);


    Task<bool> CheckAnyLocalDataAlreadyAvailableAsync(CancellationToken cancellationToken = default);

    Task<List<CollectableAuditorBatchBasicInfoViewModel>> GetActiveBatchInfoViewModelsAsync(
        CancellationToken cancellationToken = default);

    Task<List<CollectableAuditorBatchBasicInfoViewModel>> GetActiveBatchInfoViewModelsForUserAsync(
        string userId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The OrDefault suffix means a caller must expect a default result when no batch matches the
    /// id.
    /// </summary>
    Task<ActiveBatchViewModel> GetActiveBatchViewModelOrDefaultAsync
    (string id, CancellationToken cancellationToken = default);


    /// <summary>
    /// The nullable result lets a batch with no recorded timestamp return null; the overload below
    /// takes the id as a string.
    /// </summary>
    Task<DateTimeOffset?> GetLatestTimestampForTaskDefinitionOrDataChangeAsync(Guid auditorBatchId,
        CancellationToken cancellationToken = default);

    Task<DateTimeOffset?> GetLatestTimestampForTaskDefinitionOrDataChangeAsync(string auditorBatchId,
        CancellationToken cancellationToken = default);


    /// <summary>
    /// Has a string overload below; callers must handle a default result when nothing matches.
    /// </summary>
    Task<CollectableAuditorBatchBasicInfoDto> GetCollectableAuditorBatchBasicInfoDtoOrDefaultAsync(Guid id,
        CancellationToken cancellationToken = default);

    Task<CollectableAuditorBatchBasicInfoDto> GetCollectableAuditorBatchBasicInfoDtoOrDefaultAsync(string id,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Get count of tasks of the given batch
    /// </summary>
    /// <param name="batchId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<int> GetBatchTasksCountAsync(string batchId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Get count of incompleted tasks of the given batch
    /// </summary>
    /// <param name="batchId"></param>
    /// <returns></returns>
    Task<int> GetBatchIncompletedTasksCountAsync(string batchId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Get count of collected task of the given batch
    /// </summary>
    /// <param name="batchId"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<int> GetBatchCollectedFacingCountAsync(string batchId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Reset viewModel data by reloading from local repository
    /// </summary>
    /// <param name="taskViewModel"></param>
    /// <param name="cancellationToken"></param>
    /// <returns>The state of model changes (false if the viewModel didn´t match its model, but it has been resolved, true if the viewModel matched the model so no reset was neccessary)</returns>
    Task<bool> ResetViewModelFromLocalRepositoryAsync(TaskViewModel taskViewModel,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Both check members compare a TaskViewModel against stored data and return a bool the caller
    /// must act on.
    /// </summary>
    Task<bool> CheckIfViewModelUpdated(TaskViewModel taskViewModel, CancellationToken cancellationToken = default);

    Task<bool> CheckIfCollectableFacingViewModelUpdated(TaskViewModel taskViewModel,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// When the batch has uncompleted tasks, force the completion of them with fake results (set statistics)
    /// </summary>
    /// <returns></returns>
    Task SkipAllUncompletedTasksAndCompleteTheBatch(ActiveBatchViewModel activeBatchViewModel,
        CancellationToken cancellationToken = default);

    #region Group operation V2 implementation

    /// <summary>
    /// Applies one group upload result DTO returned by the server.
    /// </summary>
    Task ProcessGroupUploadOperationV2ResultAsync(
        GroupUploadOperationV2ResultDto groupUpdateOperationResult,
        CancellationToken cancellationToken = default);

    #endregion

    /// <summary>
    /// This member and the two below all take the active batch view model plus a task count.
    /// </summary>
    Task GetUncompletedTasksAndComplete(ActiveBatchViewModel activeBatchViewModel,
        int countOfTheTask,
        CancellationToken cancellationToken = default);

    Task GenerateTasksAndComplete(ActiveBatchViewModel activeBatchViewModel, int countOfTheTask,
        CancellationToken cancellationToken = default);

    Task GetAndUpdateCompletedTasks(ActiveBatchViewModel activeBatchViewModel, int countOfTheTask,
        CancellationToken cancellationToken = default);

    Task ForceAllItemsToBeSynchronizedForCurrentBatch(ActiveBatchViewModel activeBatchViewModel,
        CancellationToken cancellationToken = default);
    
    /// <summary>
    /// This is needed for UI filtering, because there was too many items within one table
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<int> CreateBatchIdIndexAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Needs both the task's basic info and its active batch to build the full view model.
    /// </summary>
    Task<TaskViewModel> GetTaskViewModelAsync(TaskBasicInfoViewModel taskBasicInfo, ActiveBatchViewModel activeBatchViewModel, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes a username string, while the view model query above takes a userId.
    /// </summary>
    Task<RemoteDeviceBatchesCollectionDto>
        GetCurrentUserAssociatedNonStaleDeviceBatchesAsync(string username, CancellationToken cancellationToken = default);

    Task<List<AuditorBatchBasicInfoAndLocalDataDto>> GetStaleUploadedDataBatchesAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The token is required; results come back as string key-value pairs.
    /// </summary>
    Task<Dictionary<string, string>> ClearStaleBatchDataAsync(Guid id, CancellationToken cancellationToken);
    
    Task<Dictionary<string,string>> GetBatchDataSummaryAsync(Guid id, CancellationToken cancellationToken);


    /// <summary>
    /// Synchronous and without a token, unlike the other members; it works only on the task list
    /// and batch passed in.
    /// </summary>
    List<TaskCategoryViewModel> RecalculateFilteringCategoriesL3(
        List<TaskBasicInfoViewModel> taskViewModels, ActiveBatchViewModel activeBatchViewModel);
}
