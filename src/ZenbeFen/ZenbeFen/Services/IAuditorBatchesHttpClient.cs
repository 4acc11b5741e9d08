/*
 * Declares the auditor batch calls the app makes: user info, the active batches, one batch's
 * details and its changed tasks, upload media and data info, posting skipped or fulfilled tasks,
 * asking for new work and confirming a download. Batch reads and the download confirmation are
 * keyed by project, auditor and batch ids, while the task uploads take only project and batch.
 */
using Cenovka.CrossStack.Shared.DTO;

namespace ZenbeFen.Services;

/// <summary>
/// Calls to the auditor batch API; failures surface as InvalidDomainOperationException. Disposing
/// it releases the underlying HTTP client.
/// </summary>
public interface IAuditorBatchesHttpClient : IDisposable
{
    /// <summary>
    /// Unlike every other member, this takes no cancellation token, so a caller cannot cancel it.
    /// </summary>
    Task<AppUserInfoDto> GetAppUserInfoAsync();

    Task<IEnumerable<CollectableAuditorBatchBasicInfoDto>> GetActiveBatchesBasicInfoAsync(CancellationToken cancellationToken);

    Task<CollectableAuditorBatchWithoutTasksDto> GetBatchWithoutTasksAsync(Guid projectId, Guid auditorId, Guid batchId, CancellationToken cancellationToken);

    /// <summary>
    /// A null timestamp asks for every task of the batch.
    /// </summary>
    Task<IEnumerable<CollectableTaskDto>> GetTasksWithTimestampChangeAfter(Guid projectId, Guid auditorId, Guid batchId, DateTimeOffset? latestLocalServer, CancellationToken cancellationToken);

    Task<UploadMediaInfoDto> GetUploadMediaInfoDto(CancellationToken cancellationToken);

    Task<UploadDataBasicInfoDto> GetUploadDataBasicInfoDtoForUser(CancellationToken cancellationToken);

    /// <summary>
    /// Skipped and fulfilled tasks are posted as whole lists and answered with one group result per
    /// call.
    /// </summary>
    Task<GroupUploadOperationV2ResultDto> PostSkippedTasksUpdateAsync(Guid projectId, Guid batchId, List<SkippedTaskDto> skippedTaskDtos, CancellationToken cancellationToken);

    Task<GroupUploadOperationV2ResultDto> PostFulfilledTasksUpdateAsync(Guid projectId, Guid batchId, List<CollectableTaskDataDto> completedTaskDtos, CancellationToken cancellationToken);

    Task PostRecalculateCountOfTasksTrigger(Dictionary<Guid, HashSet<Guid>> batchIds, CancellationToken cancellationToken);

    Task<AssignRequestedBatchesResultDto> PostWorkRequestAndGetAssignedBatchesAsync(RequestedBatchDto requestedBatch, CancellationToken cancellationToken);

    /// <summary>
    /// Answers with the same batch DTO type as GetBatchWithoutTasksAsync, without its tasks.
    /// </summary>
    Task<CollectableAuditorBatchWithoutTasksDto> PostBatchDataAndGetUpdateAsync(Guid projectId, CollectableAuditorBatchBasicInfoAndLocalDataDto batchDto, CancellationToken cancellationToken);

    Task ConfirmBatchDownloaded(Guid projectId, Guid auditorId, Guid batchId, CancellationToken cancellationToken);
}
