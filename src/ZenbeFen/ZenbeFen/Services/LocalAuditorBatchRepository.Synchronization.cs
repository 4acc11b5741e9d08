/*
 * Sync-side operations of the local SQLite repository: finding batches and tasks edited on the
 * device since their last upload, clearing those edit flags once uploaded, overwriting a batch or
 * task with the server's version, and applying the server's active-batch list to each batch's
 * hidden flag. Each method reaches the database through ExecuteAsync, directly or through an
 * overload, passing it a lambda that receives the connection and a token. The
 * WasChangedSinceLastUpload flag on batch and task rows links the readers to the confirm and mark
 * methods, and _mapper turns rows into DTOs. Batch and task ids are Guids stored as strings.
 */
using AutoMapper;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Model;
using Cenovka.ViewModels;
using CommunityToolkit.Maui.Storage;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ZenbeFen.Services;

public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
{
    /// <summary>
    /// Returns the batch rows flagged WasChangedSinceLastUpload, mapped to DTOs. sqlite-net
    /// translates the filter into the SQL query, so only flagged rows are loaded. When ExecuteAsync
    /// yields null, the caller gets an empty list instead.
    /// </summary>
    public async Task<List<CollectableAuditorBatchBasicInfoAndLocalDataDto>> GetDataForBatchesLocallyChangedSinceLastUploadAsync(CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
            async (conn, ct) =>
            {
                var changedBatches = await conn.Table<CollectableAuditorBatchEntity>().Where(a => a.WasChangedSinceLastUpload).ToListAsync();

                return _mapper.Map<List<CollectableAuditorBatchBasicInfoAndLocalDataDto>>(changedBatches);
            },
            true,
            nameof(GetDataForBatchesLocallyChangedSinceLastUploadAsync),
            30,
            cancellationToken) ?? new List<CollectableAuditorBatchBasicInfoAndLocalDataDto>();
    }

    /// <summary>
    /// Works like the method above but without the change filter, so every local batch is mapped to
    /// AuditorBatchBasicInfoAndLocalDataDto. An empty list replaces a null result.
    /// </summary>
    public async Task<List<AuditorBatchBasicInfoAndLocalDataDto>> GetBasicInfoForAllBatchesAsync(CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
            async (conn, ct) =>
            {
                var allBatches = await conn.Table<CollectableAuditorBatchEntity>().ToListAsync();

                return _mapper.Map<List<AuditorBatchBasicInfoAndLocalDataDto>>(allBatches);
            },
            true,
            nameof(GetBasicInfoForAllBatchesAsync),
            30,
            cancellationToken) ?? new List<AuditorBatchBasicInfoAndLocalDataDto>();
    }

    /// <summary>
    /// Collects the ids of batches linked to activeUserId that are still worth reporting to the
    /// server. The stale cutoff is computed once, before the database work, and reused for every
    /// batch.
    /// </summary>
    public async Task<RemoteDeviceBatchesCollectionDto> GetCurrentUserAssociatedNonStaleDeviceBatchesAsync(string activeUserId, CancellationToken cancellationToken = default)
    {
        var earliestClosingTimeWhenDataIsConsideredStale = GetEarliestClosingTimeWhenDataIsConsideredStale();

        return await ExecuteAsync(
                async (conn, ct) =>
                {
                    // The user-to-batch links are loaded first. Each linked batch is then looked
                    // up on its own, with one query per link.
                    var associatedBatchIds = (await conn.Table<UserBatchAssociationEntity>().Where(a => a.UserId == activeUserId).ToListAsync())
                                           .Select(a => a.AuditorBatchId)
                                           .ToList();

                    var batchIds = new RemoteDeviceBatchesCollectionDto
                    {
                        Ids = new List<Guid>(),
                    };

                    foreach (var associatedBatchId in associatedBatchIds)
                    {
                        //in current implementation, if batch was already removed from local db, it is not returned
                        var batch = await conn.Table<CollectableAuditorBatchEntity>().Where(a => a.Id == associatedBatchId).FirstOrDefaultAsync();

                        // A missing batch row counts as stale, and an open batch (ServerClosedAt
                        // null) is never stale. A closed batch is kept only if it closed strictly
                        // after the cutoff. Example: with the cutoff at noon, a batch closed at
                        // 12:00 is dropped and one closed at 12:01 is kept.
                        var isBatchNonStale = batch == null ? false :
                                            batch.ServerClosedAt == null ? true :
                                            batch.ServerClosedAt > earliestClosingTimeWhenDataIsConsideredStale ? true : false;

                        if (isBatchNonStale)
                        {
                            // The stored id string is parsed back into a Guid, and new Guid throws
                            // FormatException if a row holds a non-Guid string. Two links to the
                            // same batch add its id twice.
                            batchIds.Ids.Add(new Guid(associatedBatchId));
                        }
                    }

                    return batchIds;
                },
                true,
                nameof(GetCurrentUserAssociatedNonStaleDeviceBatchesAsync),
                30,
                cancellationToken) ?? new RemoteDeviceBatchesCollectionDto();
    }

    /// <summary>
    /// Applies the server's answer about active batches. Each local batch the server lists as
    /// active is made visible. Each batch in remoteDeviceBatches that the server did not list as
    /// active is hidden. Example: the device reported A, B and C and the server returned A and C,
    /// so A and C get HiddenFromAuditorOnDevice false and B gets true. Ids with no local row are
    /// ignored.
    /// </summary>
    public async Task ProcessGetActiveBatchesBasicInfoResponse(List<CollectableAuditorBatchBasicInfoDto> collectableAuditorBatchBasicInfoDtos, RemoteDeviceBatchesCollectionDto remoteDeviceBatches, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(
            async (conn, ct) =>
            {
                //mark current batches as available on device and save the info to database
                var activeBatchIds = collectableAuditorBatchBasicInfoDtos.Select(a => a.Id.ToString()).ToList();
                // Matching is by string, so it relies on entity Ids being stored in the same
                // Guid.ToString() form used to build activeBatchIds.
                var activeBatchEntities = await conn.Table<CollectableAuditorBatchEntity>().Where(a => activeBatchIds.Contains(a.Id)).ToListAsync();

                foreach (var activeBatchEntity in activeBatchEntities)
                {
                    activeBatchEntity.HiddenFromAuditorOnDevice = false;
                    await conn.UpdateAsync(activeBatchEntity);
                }

                //mark batches that were closed, moved to another user or are no longer available (for others reasons)
                //as hidden from va in current app
                var missingBatchIds = remoteDeviceBatches.Ids.Select(a => a.ToString()).Except(activeBatchIds);
                // missingBatchIds is a set difference of id strings, and Except also drops
                // duplicates. The same string matching applies as above.
                var missingBatchEntities = await conn.Table<CollectableAuditorBatchEntity>().Where(a => missingBatchIds.Contains(a.Id)).ToListAsync();

                foreach (var missingBatchEntity in missingBatchEntities)
                {
                    missingBatchEntity.HiddenFromAuditorOnDevice = true;
                    await conn.UpdateAsync(missingBatchEntity);
                }

                // Called after both loops have written their rows.
                TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
            },
            true,
            nameof(ProcessGetActiveBatchesBasicInfoResponse),
            30,
            cancellationToken);

    }

    /// <summary>
    /// Builds upload DTOs for the tasks of one batch that are flagged as changed. Each task gets
    /// its facings attached when it has any. A task with no facings keeps whatever Facings value
    /// the mapper gave it.
    /// </summary>
    public async Task<List<CollectableTaskDataDto>> GetTasksLocallyChangedSinceLastUploadAsync(Guid batchId, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
            async (conn, ct) =>
            {
                var collectableTaskDataDtos = new List<CollectableTaskDataDto>();
                var batchIdStr = batchId.ToString();

                var collectableTaskEntities = await conn.Table<CollectableTaskEntity>()
                                                        .Where(a => a.AuditorBatchId == batchIdStr && a.WasChangedSinceLastUpload)
                                                        .ToArrayAsync();

                // A single probe for any facing in the batch. When the batch has none, the
                // per-task facing queries below are skipped entirely.
                var anyFacingForCurrentBatch = await conn.Table<CollectableTaskFacingEntity>().FirstOrDefaultAsync(a => a.AuditorBatchId == batchIdStr);

                foreach (var taskEntity in collectableTaskEntities)
                {
                    var taskDataDto = _mapper.Map<CollectableTaskDataDto>(taskEntity);

                    if (anyFacingForCurrentBatch != null)
                    {
                        // Facings are matched to the task only by TaskDefinitionId equal to the
                        // task's Id.
                        var facingEntitites = await conn.Table<CollectableTaskFacingEntity>()
                                                        .Where(a => a.TaskDefinitionId == taskEntity.Id)
                                                        .ToArrayAsync();

                        if (facingEntitites.Any())
                        {
                            var taskFacingDataDtos = _mapper.Map<List<CollectableTaskFacingDataDto>>(facingEntitites);
                            taskDataDto.Facings = taskFacingDataDtos;
                        }
                    }

                    collectableTaskDataDtos.Add(taskDataDto);
                }

                return collectableTaskDataDtos;
            },
            true,
            nameof(GetTasksLocallyChangedSinceLastUploadAsync),
            30,
            cancellationToken) ?? new List<CollectableTaskDataDto>();
    }

    /// <summary>
    /// Converts the Guid with ToString and delegates to the string overload.
    /// </summary>
    public Task<DateTimeOffset?> GetLatestTimestampForTaskDefinitionOrDataChangeAsync(Guid auditorBatchId, CancellationToken cancellationToken = default)
    {
        return GetLatestTimestampForTaskDefinitionOrDataChangeAsync(auditorBatchId.ToString(), cancellationToken);
    }

    /// <summary>
    /// Returns the newest SerializedServerDataOrDefinitionLastUpdatedAt among the batch's tasks. It
    /// returns null when the batch has no tasks, when the stored value is blank or when it fails to
    /// parse.
    /// </summary>
    public async Task<DateTimeOffset?> GetLatestTimestampForTaskDefinitionOrDataChangeAsync(string auditorBatchId, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync<DateTimeOffset?>(
                    async (conn, ct) =>
                    {
                        // Table and column names come from nameof, so the query assumes they equal
                        // the class and property names. The batch id is bound as a parameter. The
                        // column is read back as text and parsed below.
                        string maxDateTimeOffsetAsString = await conn.ExecuteScalarAsync<string>($@"select MAX({nameof(CollectableTaskEntity.SerializedServerDataOrDefinitionLastUpdatedAt)}) from {nameof(CollectableTaskEntity)} where {nameof(CollectableTaskEntity.AuditorBatchId)} = ?", auditorBatchId);

                        // MAX over no rows gives SQL NULL, which arrives here as null or empty.
                        if (string.IsNullOrWhiteSpace(maxDateTimeOffsetAsString))
                            return null;

                        // The single-argument TryParse uses the current culture's formatting
                        // rules.
                        if (DateTimeOffset.TryParse(maxDateTimeOffsetAsString, out var maxDateTimeOffset))
                        {
                            return maxDateTimeOffset;
                        }

                        return null;
                    },
                    true,
                    nameof(GetLatestTimestampForTaskDefinitionOrDataChangeAsync),
                    30,
                    cancellationToken);
    }

    /// <summary>
    /// Clears the change flag on one batch after its data was uploaded. It loads the row by primary
    /// key and writes it back whole with InsertOrReplace.
    /// </summary>
    public async Task MarkBatchAsJustUploadedAsync(Guid batchId, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(
            async (conn, ct) =>
            {
                var entity = await conn.FindAsync<CollectableAuditorBatchEntity>(batchId.ToString());
                entity.WasChangedSinceLastUpload = false;
                await conn.InsertOrReplaceAsync(entity);
            },
            true,
            nameof(MarkBatchAsJustUploadedAsync),
            30,
            default);
    }

    /// <summary>
    /// Overwrites a local batch with the server's copy and clears its change flag. It then
    /// refreshes each lookup list of the batch from the DTO.
    /// </summary>
    public async Task ReplaceBatchAndMarkAsJustUploadedAsync(Guid batchId, CollectableAuditorBatchWithoutTasksDto dto, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(
            async (conn, ct) =>
            {
                var errorMessageFormat = $"Changing id of a batch is not supported. {batchId}!={dto.Id}";

                // The id check runs before any write, so a DTO for another batch leaves the
                // database untouched and ExecuteAsync receives NotSupportedException.
                if (dto.Id != batchId)
                    throw new NotSupportedException(errorMessageFormat);

                var entity = await conn.FindAsync<CollectableAuditorBatchEntity>(batchId.ToString());

                // The new row is built from the DTO, not from the existing row. It is then written
                // under the same id with InsertOrReplace.
                var updatedEntity = CollectableAuditorBatchEntity.FromDTO(dto);
                updatedEntity.WasChangedSinceLastUpload = false;

                // The batch row and its lookup lists are written one after another and each write
                // is awaited, so the call ends only when all of them are stored. The database
                // mutex held by ExecuteAsync keeps other repository calls from reading a
                // half-replaced batch.
                await conn.InsertOrReplaceAsync(updatedEntity);

                // Each lookup list goes through SyncDtosToEntities with the batch id and the
                // entity type's FromDTO factory. Each entity type must stay paired with its own
                // DTO type.
                await SyncDtosToEntities<PromoTypeEntity, PromoTypeDto>(conn, batchId, dto.PromoTypeDtos, PromoTypeEntity.FromDTO);
                await SyncDtosToEntities<CategoryL3Entity, CategoryL3Dto>(conn, batchId, dto.CategoryL3Dtos, CategoryL3Entity.FromDTO);
                await SyncDtosToEntities<CategoryL2Entity, CategoryL2Dto>(conn, batchId, dto.CategoryL2Dtos, CategoryL2Entity.FromDTO);
                await SyncDtosToEntities<CategoryL1Entity, CategoryL1Dto>(conn, batchId, dto.CategoryL1Dtos, CategoryL1Entity.FromDTO);
                await SyncDtosToEntities<CountryEntity, CountryDto>(conn, batchId, dto.CountryDtos, CountryEntity.FromDTO);
                await SyncDtosToEntities<PackageTypeEntity, PackageTypeDto>(conn, batchId, dto.PackageTypeDtos, PackageTypeEntity.FromDTO);
                await SyncDtosToEntities<QualityCodeEntity, QualityCodeDto>(conn, batchId, dto.QualityItemDtos, QualityCodeEntity.FromDTO);
                await SyncDtosToEntities<ProjectUnitEntity, ProjectUnitDto>(conn, batchId, dto.ProjectUnitDtos, ProjectUnitEntity.FromDTO);

                await SyncDtosToEntities<FacingTypeEntity, FacingTypeDto>(conn, batchId, dto.FacingTypeDtos, FacingTypeEntity.FromDTO);
                await SyncDtosToEntities<FacingLocationEntity, FacingLocationDto>(conn, batchId, dto.FacingLocationDtos, FacingLocationEntity.FromDTO);

                await SyncDtosToEntities<AreaNameEntity, AreaNameDto>(conn, batchId, dto.AreaNameDtos, AreaNameEntity.FromDTO);
                await SyncDtosToEntities<AreaIndexEntity, AreaIndexDto>(conn, batchId, dto.AreaIndexDtos, AreaIndexEntity.FromDTO);

                await SyncDtosToEntities<CustomCollectableDropdownOptionEntity, CustomCollectableDropdownOptionDto>(conn, batchId, dto.CustomCollectableDropdownOptionDtos, CustomCollectableDropdownOptionEntity.FromDTO);

                // Catalog items use their own helper instead of the generic SyncDtosToEntities.
                await SyncCatalogItemDtosToEntities(conn, batchId, dto.SearchableCatalogItemDtos, SearchableCatalogItemEntity.FromDTO);

                if (dto.PromoTypeDtos != null)
                {
                    foreach (var promoTypeDto in dto.PromoTypeDtos)
                    {
                        var detachedEntity = PromoTypeEntity.FromDTO(dto.Id, promoTypeDto);
                        await conn.InsertOrReplaceAsync(detachedEntity);
                    }
                }
            },
            true,
            nameof(ReplaceBatchAndMarkAsJustUploadedAsync),
            30,
            cancellationToken);
    }

    /// <summary>
    /// Writes a task returned by the server. When id equals updatedDto.Id, the task and its facings
    /// are upserted. When they differ, id must be a locally generated id. In that case the row's
    /// primary key and its facings' TaskDefinitionId are renamed to the server id, and the task and
    /// facings are then overwritten with the DTO data.
    /// </summary>
    public async Task InsertOrReplaceTaskAsync(string id, CollectableTaskDto updatedDto, CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(
            async (conn, ct) =>
            {
                // The argument checks run inside the lambda, so their exceptions are thrown from
                // within ExecuteAsync.
                if (id == null)
                    throw new ArgumentNullException(nameof(id));

                // Only the all-zero Guid string is rejected here; any other string passes this
                // check.
                if (id == Guid.Empty.ToString())
                    throw new ArgumentException("TaskId in the database cannot be Guid.Empty", nameof(id));

                var entity = CollectableTaskEntity.FromDTO(updatedDto);

                //This insert or replace logic "should" be fine, but it cannot be a general InsertOrReplace logic in the repository for all entities,
                //      it should be used only inside this insert or replace method for CollectableTaskEntity, because what follows is problematic:
                //If some entity was originally new on the device, let's sat an skladova zoznamka, and it was synchronized with its new Id inside ProcessTaskSaveResponseAsync(), which calls this method (this method changed existing db row PK),
                //      then InsertOrReplaceAsync would be actually better.
                if (id == updatedDto.Id.ToString())
                {
                    // On the same-id path the task row is upserted.
                    await conn.InsertOrReplaceAsync(entity);

                    if (updatedDto.Facings != null)
                    {
                        foreach (var facing in updatedDto.Facings)
                        {
                            // Each facing is upserted, so new facings are added and existing ones
                            // overwritten. Facings left out of the DTO are not deleted.
                            var facingEntity = CollectableTaskFacingEntity.FromDTO(updatedDto.Id, updatedDto.AuditorBatchId, facing);
                            //InsertOrReplace as none of facings was given id on the server, but are created on the device.
                            await conn.InsertOrReplaceAsync(facingEntity);
                        }
                    }
                }
                else
                {
                    // On the different-id path, only an id starting with LocalGeneratedIdPrefix
                    // may be renamed. Any other mismatch throws before anything is written.
                    bool isIdInLocalIdFormat = id.StartsWith(CollectableTaskEntity.LocalGeneratedIdPrefix);

                    if (!isIdInLocalIdFormat)
                    {
                        throw new NotSupportedException($"Changing of id is not supported (updatedDto.id != id) ({id} != {updatedDto.Id})");
                    }

                    // Table and column names come from nameof, so these raw updates assume they
                    // equal the class and property names.
                    string tableName = nameof(CollectableTaskEntity);
                    string id_x = nameof(CollectableTaskEntity.Id);

                    //Notice the query bellow is protected against SQL Injection (thanks to parameter)
                    var updatedRows = await conn.ExecuteAsync($@"update {tableName} set {id_x}=? where {id_x} = ?", updatedDto.Id.ToString(), id);


                    // Facings that point at the old id are re-pointed to the server id by the same
                    // kind of parameterized update. The count of rows it changes is not used.
                    string tableName2 = nameof(CollectableTaskFacingEntity);
                    string id_x2 = nameof(CollectableTaskFacingEntity.TaskDefinitionId);

                    //Notice the query bellow is protected against SQL Injection (thanks to parameter)
                    await conn.ExecuteAsync($@"update {tableName2} set {id_x2}=? where {id_x2} = ?", updatedDto.Id.ToString(), id);

                    // Exactly one task row must have carried the local id; zero means the local
                    // task was not found.
                    if (updatedRows != 1)
                    {
                        throw new InvalidOperationException($"Unable to find local task '{id}'. Id on the server is {updatedDto.Id} - Description: '{updatedDto.CF_Description}'  - Rows updated {updatedRows}");
                    }

                    // UpdateAsync finds the row by the entity's primary key, which is the server
                    // id. It works only because the rename above has already run.
                    updatedRows = await conn.UpdateAsync(entity);

                    if (updatedDto.Facings != null)
                    {
                        foreach (var facingDto in updatedDto.Facings)
                        {
                            var facingEntity = CollectableTaskFacingEntity.FromDTO(updatedDto.Id, updatedDto.AuditorBatchId, facingDto);

                            // On this path facings use UpdateAsync rather than InsertOrReplace. A
                            // facing whose key has no existing row is therefore not inserted.
                            await conn.UpdateAsync(facingEntity);
                        }
                    }


                    // Checked after the facing updates, so facings are written before a failed
                    // task update is reported.
                    if (updatedRows != 1)
                    {
                        throw new InvalidOperationException($"Local task Id was successfully updated from '{id}' to '{updatedDto.Id}' - Description: '{updatedDto.CF_Description}'. However, final dataupdate failed - Rows updated {updatedRows}.");
                    }
                }
            },
            true,
            nameof(InsertOrReplaceTaskAsync),
            30,
            cancellationToken);
    }

    /// <summary>
    /// Converts the Guid to its string form and delegates to the string overload.
    /// </summary>
    public async Task InsertOrReplaceTaskAsync(Guid id, CollectableTaskDto updatedDto, CancellationToken cancellationToken = default)
    {
        await InsertOrReplaceTaskAsync(id.ToString(), updatedDto, cancellationToken);
    }

    /// <summary>
    /// Checks that localDbId carries the local-id prefix, then delegates to
    /// InsertOrReplaceTaskAsync. That method takes its rename path when the DTO carries a
    /// different, server-assigned id.
    /// </summary>
    [Obsolete("Batch update should be used")]
    public async Task UpdateTaskCreatedLocallyAfterSyncWithServerAsync(string localDbId, CollectableTaskDto updatedDto, CancellationToken cancellationToken = default)
    {
        //This new code is an extra safety step, to make sure it's only used for local tasks.
        if (!localDbId.StartsWith(CollectableTaskEntity.LocalGeneratedIdPrefix))
        {
            throw new InvalidOperationException("Method called with invalid localDbId: " + localDbId + ". All task created locally should have id prefix lgid:");
        }

        await InsertOrReplaceTaskAsync(localDbId, updatedDto, cancellationToken);
    }

    /// <summary>
    /// The first batch edited on the device since its last upload, with the tasks of that batch
    /// edited since their last upload; null when no batch has pending changes.
    /// </summary>
    public async Task<CollectableAuditorBatchWithTasksDto> GetBatchesChangedSinceLastUploadAsync(CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
            async (conn, ct) =>
            {
                // Only the first flagged batch is returned per call. Once its flag is cleared, a
                // later call reaches the next flagged batch.
                var batchEntity = await conn.Table<CollectableAuditorBatchEntity>().Where(a => a.WasChangedSinceLastUpload).FirstOrDefaultAsync();
                if (batchEntity == null)
                    return null;

                // Only tasks of that batch that are themselves flagged are included; unchanged
                // tasks are left out of the DTO.
                var taskEntities = await conn.Table<CollectableTaskEntity>()
                                             .Where(a => a.AuditorBatchId == batchEntity.Id && a.WasChangedSinceLastUpload)
                                             .ToListAsync();

                var batchDto = _mapper.Map<CollectableAuditorBatchWithTasksDto>(batchEntity);
                batchDto.CollectableTaskDtos = _mapper.Map<List<CollectableTaskDto>>(taskEntities);
                return batchDto;
            },
            true,
            nameof(GetBatchesChangedSinceLastUploadAsync),
            30,
            cancellationToken);
    }

    /// <summary>
    /// Clears the change flag on one task with raw SQL, binding the id as a parameter. It returns
    /// true only when exactly one row was updated, so an unknown id gives false.
    /// </summary>
    public async Task<bool> ConfirmTaskUploadedAsync(string id, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
            async (conn, ct) =>
            {
                var updatedRows = await conn.ExecuteAsync(
                    $"update {SqlTableName<CollectableTaskEntity>()} set {SqlFieldName<CollectableTaskEntity>(a => a.WasChangedSinceLastUpload)}=0 where {SqlFieldName<CollectableTaskEntity>(a => a.Id)}=?", id);
                return updatedRows == 1;
            },
            true,
            nameof(ConfirmTaskUploadedAsync),
            30,
            cancellationToken);
    }

    /// <summary>
    /// Works the same way as ConfirmTaskUploadedAsync, but on a batch row.
    /// </summary>
    public async Task<bool> ConfirmBatchUploadedAsync(string id, CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
            async (conn, ct) =>
            {
                var updatedRows = await conn.ExecuteAsync(
                    $"update {SqlTableName<CollectableAuditorBatchEntity>()} set {SqlFieldName<CollectableAuditorBatchEntity>(a => a.WasChangedSinceLastUpload)}=0 where {SqlFieldName<CollectableAuditorBatchEntity>(a => a.Id)}=?", id);
                return updatedRows == 1;
            },
            true,
            nameof(ConfirmBatchUploadedAsync),
            30,
            cancellationToken);
    }

    /// <summary>
    /// Returns true when the batch table holds at least one row, whatever that row's flags are.
    /// </summary>
    public async Task<bool> CheckAnyLocalDataAlreadyAvailableAsync(CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
                async (conn, ct) =>
                {
                    var lLocalBatchesCount = await conn.Table<CollectableAuditorBatchEntity>().CountAsync();

                    if (lLocalBatchesCount > 0)
                    {
                        return true;
                    }

                    return false;
                },
                true,
                nameof(CheckAnyLocalDataAlreadyAvailableAsync),
                30,
                cancellationToken);
    }

    /// <summary>
    /// Delegates to GetActiveBatchInfoViewModels_InsideDbMutexTask with the open connection and
    /// null as its second argument. A null result becomes an empty list.
    /// </summary>
    public async Task<List<CollectableAuditorBatchBasicInfoViewModel>> GetActiveBatchInfoViewModelsAsync(CancellationToken cancellationToken = default)
    {
        return await ExecuteAsync(
                async (conn, ct) =>
                {
                    return await GetActiveBatchInfoViewModels_InsideDbMutexTask(conn, null, cancellationToken);
                },
                true,
                nameof(GetActiveBatchInfoViewModelsAsync),
                30,
                cancellationToken) ?? new();
    }
}
