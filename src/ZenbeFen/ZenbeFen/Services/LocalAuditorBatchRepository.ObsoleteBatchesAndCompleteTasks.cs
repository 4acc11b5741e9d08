/*
 * Supports cleanup and test completion of auditor batches in the local database. One method lists
 * batches with no pending local changes that the server closed before a staleness cutoff. Another
 * builds, for one such closed batch, a map from local file identifiers and image paths to blob
 * URLs. The third marks tasks of a batch as completed and fills them with fixed sample values. The
 * two query methods run their work through ExecuteOnQueryWRetry_WithDbMutex, and the completion
 * method runs through ExecuteInNewConnectionWhileLockedAsync.
 */
using AutoMapper;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Model;
using Cenovka.ViewModels;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;

namespace ZenbeFen.Services
{
    public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
    {
        /// <summary>
        /// Reads every batch whose WasChangedSinceLastUpload is false, then filters those records
        /// in memory and maps the survivors to DTOs with AutoMapper.
        /// </summary>
        public async Task<List<AuditorBatchBasicInfoAndLocalDataDto>> GetObsoleteSyncedBatchesToCleanup_InDbMutex(DateTimeOffset earliestClosingTimeWhenDataIsConsideredStale, CancellationToken ct)
        {
            return await ExecuteOnQueryWRetry_WithDbMutex(async (conn, ct) =>
            {
                var potentialObsoleteBatches = await conn.Table<CollectableAuditorBatchEntity>()
                    .Where(a => a.WasChangedSinceLastUpload == false)
                    .ToArrayAsync();

                // Open batches (null ServerClosedAt) are dropped, and the comparison is strict:
                // with a cutoff of 10:00, a batch closed at 9:59 is returned but one closed
                // exactly at 10:00 is not.
                var obsoleteBatches =
                    potentialObsoleteBatches.Where(a => a.ServerClosedAt != null && a.ServerClosedAt < earliestClosingTimeWhenDataIsConsideredStale).ToArray();

                return _mapper.Map<List<AuditorBatchBasicInfoAndLocalDataDto>>(obsoleteBatches);
            }, ct);
        }

        /// <summary>
        /// Throws InvalidOperationException if the batch is missing, still open, or closed after
        /// the cutoff; otherwise returns a map whose keys are local file ids or image paths and
        /// whose values are blob URLs.
        /// </summary>
        public async Task<Dictionary<string, string>> GetAllUploadedMasterDataAssetsByUrlMap_WithDbMutex(
            Guid id, DateTimeOffset earliestClosingTimeWhenDataIsConsideredStale, CancellationToken ct)
        {
            var result = await ExecuteOnQueryWRetry_WithDbMutex(async (conn, ct) =>
            {
                var batch = await conn.FindAsync<CollectableAuditorBatchEntity>(id)
                   ?? throw new InvalidOperationException($"There is no {nameof(batch)} ith id {id} ");

                if (batch.ServerClosedAt == null)
                {
                    throw new InvalidOperationException($"State of batch withif={id} does not allow to get assets map");
                }

                // A batch closed exactly at the cutoff passes this check, although the listing
                // method leaves such a batch out.
                if (batch.ServerClosedAt > earliestClosingTimeWhenDataIsConsideredStale)
                {
                    throw new InvalidOperationException($"State of batch withif={id} is not yet obsolete for cleanup ");
                }

                // Covers uploaded additional-file records of all batches, not only this one.
                // Records are grouped by ServerId, and each group's LocalIds are ordered by
                // CreatedAt.
                var associatedAdditionalFilesIds =
                    (await conn.Table<CollectableAuditorBatchAdditionalFileInfoEntity>()
                        .Where(a => a.IsUploadedToBlobStorage)
                        .ToArrayAsync())
                    .GroupBy(a => a.ServerId)
                    .ToDictionary(a => a.Key, a => a.OrderBy(o => o.CreatedAt).Select(s => s.LocalId).ToArray());

                // Standard ToDictionary throws ArgumentException if two uploaded settings-file
                // records share a ServerId.
                var associatedSettingsFilesIds =
                    (await conn.Table<CollectableAuditorBatchSettingsFileInfoEntity>()
                        .Where(a => a.IsUploadedToBlobStorage)
                        .ToArrayAsync())
                    .ToDictionary(a => a.ServerId, a => a.LocalId);

                // Selects only tasks of this batch with no pending changes and at least one
                // master-data blob URL. Each value keeps the non-null URLs in the fixed order
                // listed: label, side, self-POS, price segmentation, planogram.
                var tasksWithAttachedMasterDataimages = await conn.Table<CollectableTaskEntity>()
                    .Where(a => a.AuditorBatchId == batch.Id &&
                        a.WasChangedSinceLastUpload == false &&
                        (a.CF_ProductLabelImageFile1BlobUrl != null ||
                        a.CF_ProductLabelImageFile2BlobUrl != null ||
                        a.CF_ProductSideImageFile1BlobUrl != null ||
                        a.CF_ProductSideImageFile2BlobUrl != null ||
                        a.CF_SelfPosProductImageFile1BlobUrl != null ||
                        a.CF_SelfPosProductImageFile2BlobUrl != null ||
                        a.CF_PriceSegmentationFileBlobUrl != null ||
                        a.CF_PlanogramFileBlobUrl != null))
                    .ToDictionaryAsync(key => key.CF_LocalId,
                        val => new[] { val.CF_ProductLabelImageFile1BlobUrl, val.CF_ProductLabelImageFile2BlobUrl, val.CF_ProductSideImageFile1BlobUrl,
                            val.CF_ProductSideImageFile2BlobUrl, val.CF_SelfPosProductImageFile1BlobUrl, val.CF_SelfPosProductImageFile2BlobUrl,
                            val.CF_PriceSegmentationFileBlobUrl, val.CF_PlanogramFileBlobUrl }.Where(a => a != null).Select(a => a!).ToArray());

                // Server ids of uploaded task additional files. The two batch-file dictionaries
                // are then passed through IntersectKeys with this set.
                var associatedBatchIds = (await conn.Table<CollectableTaskAdditionalFileInfoEntity>()
                    .Where(a => a.IsUploadedToBlobStorage)
                    .Select(a => a.ServerId)
                    .ToArrayAsync())
                    .ToHashSet();
                // Ids of every task in the batch, whatever its change state. The task image
                // dictionary is passed through IntersectKeys with this set.
                var associatedTaskIds = (await conn.Table<CollectableTaskEntity>()
                    .Where(a => a.AuditorBatchId == batch.Id)
                    .Select(a => a.Id)
                    .ToArrayAsync())
                    .ToHashSet();

                associatedAdditionalFilesIds = associatedAdditionalFilesIds.IntersectKeys(associatedBatchIds);

                associatedSettingsFilesIds = associatedSettingsFilesIds.IntersectKeys(associatedBatchIds);

                tasksWithAttachedMasterDataimages = tasksWithAttachedMasterDataimages.IntersectKeys(associatedTaskIds);

                var result = new Dictionary<string, string>();

                // Every LocalId in a group gets the same URL, built from the batch id and the
                // group's ServerId. A later write to the same key overwrites an earlier one.
                foreach (var item in associatedAdditionalFilesIds)
                {
                    var itemBlobUrl = Cenovka.Services.Mapper.GetAuditorBatchFileBlobUrlFromLocalStorageFileId(batch.Id, item.Key);

                    foreach (var item2 in item.Value)
                    {
                        result[item2] = itemBlobUrl;
                    }
                }

                // Here the result key is the settings file's ServerId, and its LocalId is used to
                // build the URL.
                foreach (var item in associatedSettingsFilesIds)
                {
                    var itemBlobUrl = Cenovka.Services.Mapper.GetAuditorBatchFileBlobUrlFromLocalStorageFileId(batch.Id, item.Value);

                    result[item.Key] = itemBlobUrl;
                }

                // Image entries are added only when the key is absent, so the file entries written
                // above take precedence over a colliding image path.
                foreach (var item in tasksWithAttachedMasterDataimages)
                {
                    foreach (var item2 in item.Value)
                    {
                        if (!result.ContainsKey(item2))
                        {
                            result[item2] = Cenovka.Services.Mapper.GetTaskMasterDataImageUrlFromLocalPath(batch.Id, item.Key, item2);
                        }
                    }
                }

                return result;
            }, ct);

            return result;
        }

        /// <summary>
        /// Completes at most countOfTheTask tasks of the batch that have SerializedCompletedAt set
        /// and are not skipped, applying fixed values for each enabled Collect flag. Keep-screen-on
        /// is enabled for the duration of the work, and the finally block turns it off even when a
        /// step throws.
        /// </summary>
        public async Task CompleteTasks_InDbMutex(CollectableAuditorBatchViewModelBase activeBatchViewModel, int countOfTheTask)
        {
            await ExecuteInNewConnectionWhileLockedAsync(async conn =>
            {
                var actBatch = await conn.FindAsync<CollectableAuditorBatchEntity>(activeBatchViewModel.Id) ??
                               throw new InvalidOperationException($"There is no ActiveBatchViewModel ith id {activeBatchViewModel.Id} ");

                try
                {
                    _screenLockService.EnableKeepScreenOn();

                    var ourTasks = await conn.Table<CollectableTaskEntity>().Where(a => a.AuditorBatchId == activeBatchViewModel.Id && a.SerializedCompletedAt != null && (a.CF_WasSkipped == null || a.CF_WasSkipped == false)).ToListAsync();

                    var (facingTypeEntities, facingLocationEntities, promoTypeEntities) = await GetFacingTypeLocationAndPromoTypes_InsideDbMutexTask(conn, activeBatchViewModel.Id);

                    // Take keeps the query order. With 5 matching tasks and a count of 3, the
                    // first 3 are processed. With a count of 10, all 5 are processed.
                    IEnumerable<CollectableTaskEntity> tasksToProgress = ourTasks.Count <= countOfTheTask ? ourTasks : ourTasks.Take(countOfTheTask);

                    foreach (var taskEntity in tasksToProgress)
                    {
                        // DateTimeOffset.Now is read separately here and for LastUpdatedAt, so the
                        // two stamps may differ slightly. The completer comes from the view model
                        // (defaulting to "#N/A"), while the updater comes from _activeUserInfo.
                        taskEntity.CF_CompletedAt = DateTimeOffset.Now;
                        taskEntity.CF_CompletedBy = activeBatchViewModel.ActiveUsername ?? "#N/A";

                        taskEntity.CF_LastUpdatedAt = DateTimeOffset.Now;
                        taskEntity.CF_LastUpdatedBy = _activeUserInfo.ActiveUsername;

                        taskEntity.CF_CompletedByApplicationVersion = activeBatchViewModel.ApplicationVersion;
                        taskEntity.WasChangedSinceLastUpload = true;

                        if (activeBatchViewModel.CollectPrice == true)
                        {
                            taskEntity.CF_ActualPrice = 150;
                        }

                        if (activeBatchViewModel.CollectIsPromo == true)
                        {
                            taskEntity.CF_IsPromoPrice = true;
                        }

                        if (activeBatchViewModel.CollectRegularPrice == true)
                        {
                            taskEntity.CF_RegularPrice = 200;
                        }

                        // Only facing types are checked for emptiness. The location list is also
                        // read with Last(), which throws InvalidOperationException if it is empty.
                        if (activeBatchViewModel.CollectProjectFacingType == true &&
                            !(facingTypeEntities is null) && facingTypeEntities.Count > 0)
                        {
                            var createdFacing = new CollectableTaskFacingEntity
                            {
                                Id = Guid.NewGuid().ToString(),
                                TaskDefinitionId = taskEntity.Id,
                                AuditorBatchId = activeBatchViewModel.Id,
                                ProjectFacingTypeId = facingTypeEntities.Last().ServerId,
                                ProjectFacingLocationId = facingLocationEntities.Last().ServerId,
                                FacingWidth = 4,
                                FacingHeight = 3,
                                FacingDepth = 8,
                                CF_FacingShare = 2.5,
                                CF_FacingTopShare = 4.5,
                                CF_CountOfFacings = 10,
                                CF_TotalStock = 9,
                            };

                            await conn.InsertOrReplaceAsync(createdFacing);

                            // The new facing is inserted first, then the task's facings are
                            // reloaded and every facing except the new one is deleted. This leaves
                            // exactly one facing per task, and swapping the two steps would delete
                            // nothing useful.
                            var addedFacings = await conn.Table<CollectableTaskFacingEntity>().Where(a => a.TaskDefinitionId == taskEntity.Id).ToListAsync();

                            var toBeDeleted =
                                addedFacings
                                    .Select(a => a.Id)
                                    .Except(new List<CollectableTaskFacingEntity> { createdFacing }
                                    .Select(a => a.Id))
                                    .ToHashSet();

                            await conn.Table<CollectableTaskFacingEntity>().DeleteAsync(a => toBeDeleted.Contains(a.Id));
                        }

                        // Uses the last promo type's ServerId and fixed numeric values. The second
                        // promo type id is left unchanged.
                        if (activeBatchViewModel.CollectPromoDetails == true && !(promoTypeEntities is null) && promoTypeEntities.Count > 0)
                        {
                            taskEntity.CF_PromoType1Id = promoTypeEntities.Last().ServerId;
                            taskEntity.CF_PromoType1NumericValue = 3;
                            taskEntity.CF_PromoType2NumericValue = 420;
                        }

                        // Persisted after all field changes. Because WasChangedSinceLastUpload is
                        // now true, the task is excluded from the cleanup queries above.
                        await conn.InsertOrReplaceAsync(taskEntity);
                    };

                    // Runs once, after every selected task has been saved and before
                    // keep-screen-on is disabled.
                    TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
                }
                finally
                {
                    // Always runs, even if a lookup, insert or delete above throws.
                    _screenLockService.DisableKeepScreenOn();
                }
            });
        }
    }
}
