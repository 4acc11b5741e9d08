/*
 * Keeps task, facing and batch view models in step with their SQLite rows: it detects differences,
 * writes changed values back, puts stored values back into a task view model, and builds task view
 * models from stored rows. Each public method passes its work as a delegate to ExecuteAsync, with
 * ensureInitialized set and a 30-second timeout, and uses the connection that delegate receives.
 * Private comparers decide whether anything differs, and the writers copy fields only after they
 * report a difference. Facings are matched to stored rows by id. Every successful task or batch
 * write ends by stamping LastUpdateOfTaskOrBatch.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cenovka.ViewModels;
using AutoMapper;
using Cenovka.Model;
using System.Runtime.InteropServices;

namespace ZenbeFen.Services
{
    public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
    {
        /// <summary>
        /// A null view model counts as changed, so the caller treats it as something to write. A
        /// null entity throws instead. The 14 compared fields include the task and batch ids, so a
        /// facing moved to another task also reads as changed.
        /// </summary>
        private bool CheckIfViewModelUpdatedInternal(CollectableFacingViewModel? collectableFacingViewModel,
            CollectableTaskFacingEntity? entity)
        {
            if (collectableFacingViewModel is null) return true;
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            // Each line ORs in one inequality. The |= operator evaluates every comparison, with no
            // short-circuit, and the result is true as soon as any single field differs.
            var wasUpdated = false;

            // These dimension and share fields use plain inequality, not the epsilon helper used
            // for task measurements, so any difference in stored value counts.
            wasUpdated |= entity.FacingDepth != collectableFacingViewModel.FacingDepth;
            wasUpdated |= entity.FacingHeight != collectableFacingViewModel.FacingHeight;
            wasUpdated |= entity.FacingWidth != collectableFacingViewModel.FacingWidth;
            wasUpdated |= entity.CF_FacingTopShare != collectableFacingViewModel.CF_FacingTopShare;
            wasUpdated |= entity.CF_FacingShare != collectableFacingViewModel.CF_FacingShare;
            wasUpdated |= entity.CF_CountOfFacings != collectableFacingViewModel.CF_CountOfFacings;
            wasUpdated |= entity.CF_TotalStock != collectableFacingViewModel.CF_TotalStock;
            wasUpdated |= entity.CF_LocationMandatoryImageFileName != collectableFacingViewModel.CF_LocationMandatoryImageFileName;
            wasUpdated |= entity.ProjectFacingLocationId != collectableFacingViewModel.ProjectFacingLocationId;
            wasUpdated |= entity.ProjectFacingTypeId != collectableFacingViewModel.ProjectFacingTypeId;
            wasUpdated |= entity.ProjectAreaNameId != collectableFacingViewModel.ProjectAreaNameId;
            wasUpdated |= entity.ProjectAreaIndexId != collectableFacingViewModel.ProjectAreaIndexId;
            wasUpdated |= entity.TaskDefinitionId != collectableFacingViewModel.TaskDefinitionId;
            wasUpdated |= entity.AuditorBatchId != collectableFacingViewModel.AuditorBatchId;
            

            return wasUpdated;
        }

        /// <summary>
        /// Both arguments must be non-null, otherwise the method throws. It is used both to decide
        /// whether to save a task and to decide whether to reset one, so adding a field here
        /// changes both behaviours.
        /// </summary>
        private bool CheckIfViewModelUpdated_WithConnectionMutex(TaskViewModel? taskViewModel, CollectableTaskEntity? entity)
        {
            if (taskViewModel is null)
                throw new ArgumentNullException(nameof(taskViewModel));
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            var wasUpdated = false;

            // Stored nullable booleans are coalesced to false. A row holding null and a view model
            // holding false therefore compare as equal and do not force a write.
            wasUpdated |= (entity.CF_IsSubstitute ?? false) != taskViewModel.CF_IsSubstitute;
            wasUpdated |= entity.CF_WasSkipped != taskViewModel.CF_WasSkipped;
            wasUpdated |= entity.CF_ActualPrice != taskViewModel.CF_ActualPrice;
            wasUpdated |= entity.CF_ActualPriceValidTo != taskViewModel.CF_ActualPriceValidTo;
            wasUpdated |= entity.CF_ActualPriceValidFrom != taskViewModel.CF_ActualPriceValidFrom;
            wasUpdated |= entity.CF_RegularPrice != taskViewModel.CF_RegularPrice;
            wasUpdated |= entity.CF_PromoType1Id != taskViewModel.CF_PromoType1Id;
            wasUpdated |= entity.CF_PromoType2Id != taskViewModel.CF_PromoType2Id;
            wasUpdated |= entity.CF_PromoType3Id != taskViewModel.CF_PromoType3Id;
            wasUpdated |= entity.CF_PromoType1NumericValue != taskViewModel.CF_PromoType1NumericValue;
            wasUpdated |= entity.CF_PromoType2NumericValue != taskViewModel.CF_PromoType2NumericValue;
            wasUpdated |= entity.CF_PromoType3NumericValue != taskViewModel.CF_PromoType3NumericValue;
            wasUpdated |= entity.CF_PromoType1NumericValue2 != taskViewModel.CF_PromoType1NumericValue2;
            wasUpdated |= entity.CF_PromoType2NumericValue2 != taskViewModel.CF_PromoType2NumericValue2;
            wasUpdated |= entity.CF_PromoType3NumericValue2 != taskViewModel.CF_PromoType3NumericValue2;
            wasUpdated |= entity.CF_PromoType1NumericValue3 != taskViewModel.CF_PromoType1NumericValue3;
            wasUpdated |= entity.CF_PromoType2NumericValue3 != taskViewModel.CF_PromoType2NumericValue3;
            wasUpdated |= entity.CF_PromoType3NumericValue3 != taskViewModel.CF_PromoType3NumericValue3;
            wasUpdated |= entity.CF_PromoType1ValidFrom != taskViewModel.CF_PromoType1ValidFrom;
            wasUpdated |= entity.CF_PromoType2ValidFrom != taskViewModel.CF_PromoType2ValidFrom;
            wasUpdated |= entity.CF_PromoType3ValidFrom != taskViewModel.CF_PromoType3ValidFrom;
            wasUpdated |= entity.CF_PromoType1ValidTo != taskViewModel.CF_PromoType1ValidTo;
            wasUpdated |= entity.CF_PromoType2ValidTo != taskViewModel.CF_PromoType2ValidTo;
            wasUpdated |= entity.CF_PromoType3ValidTo != taskViewModel.CF_PromoType3ValidTo;
            wasUpdated |= entity.CF_PromoNote != taskViewModel.CF_PromoNote;
            wasUpdated |= entity.CF_PromoTypeFreeText != taskViewModel.CF_PromoTypeFreeText;
            wasUpdated |= (entity.CF_IsPromoPrice ?? false) != taskViewModel.CF_IsPromoPrice;
            wasUpdated |= (entity.CF_IsPresent ?? false) != taskViewModel.CF_IsPresent;
            wasUpdated |= entity.CF_Description != taskViewModel.CF_Description;
            wasUpdated |= entity.CF_NoOfFacings != taskViewModel.CF_NoOfFacings;
            wasUpdated |= entity.CF_ShelfNo != taskViewModel.CF_ShelfNo;
            wasUpdated |= entity.CF_RegalNo != taskViewModel.CF_RegalNo;
            wasUpdated |= entity.CF_CategoryId != taskViewModel.CF_CategoryId;
            wasUpdated |= entity.CF_CategoryOtherText != taskViewModel.CF_CategoryOtherText;
            wasUpdated |= (entity.CF_RegularPriceIsMissing ?? false) != taskViewModel.CF_RegularPriceIsMissing;
            // Measurement fields go through WasUpdated. For example, a stored 1.0 against
            // 1.0000004 differs by 4e-7, which is under the epsilon, so it is not a change. A
            // stored null against 1.0 is a change.
            wasUpdated |= WasUpdated(entity.CF_NoOfLinearMetersOfShelf, taskViewModel.CF_NoOfLinearMetersOfShelf);
            wasUpdated |= WasUpdated(entity.CF_Calibre, taskViewModel.CF_Calibre);
            wasUpdated |= entity.CF_CalibreFreeText != taskViewModel.CF_CalibreFreeText;
            wasUpdated |= WasUpdated(entity.CF_Width, taskViewModel.CF_Width);
            wasUpdated |= WasUpdated(entity.CF_Height, taskViewModel.CF_Height);
            wasUpdated |= WasUpdated(entity.CF_Length, taskViewModel.CF_Length);
            wasUpdated |= WasUpdated(entity.CF_Size, taskViewModel.CF_Size);
            wasUpdated |= entity.CF_SizeUnit != taskViewModel.CF_SizeUnit;
            wasUpdated |= WasUpdated(entity.CF_Volume, taskViewModel.CF_Volume);
            wasUpdated |= entity.CF_VolumeUnit != taskViewModel.CF_VolumeUnit;
            wasUpdated |= entity.CF_PackageType != taskViewModel.CF_PackageType;
            wasUpdated |= entity.CF_PackageTypeCodeId != taskViewModel.CF_PackageTypeCodeId;
            wasUpdated |= entity.CF_VolumeUnitCodeId != taskViewModel.CF_VolumeUnitCodeId;
            wasUpdated |= entity.CF_Flavour != taskViewModel.CF_Flavour;
            wasUpdated |= entity.CF_Colour != taskViewModel.CF_Colour;
            wasUpdated |= entity.CF_Manufacturer != taskViewModel.CF_Manufacturer;
            wasUpdated |= entity.CF_CountryOfOrigin != taskViewModel.CF_CountryOfOrigin;
            wasUpdated |= entity.CF_CountryOfOriginCodeId != taskViewModel.CF_CountryOfOriginCodeId;
            wasUpdated |= entity.CF_QualityCodeId != taskViewModel.CF_QualityCodeId;
            wasUpdated |= entity.CF_EAN != taskViewModel.CF_EAN;
            wasUpdated |= entity.CF_Note != taskViewModel.CF_Note;
            wasUpdated |= (entity.CF_IsPromoMaterialAvailableAtPOS ?? false) != taskViewModel.CF_IsPromoMaterialAvailableAtPOS;
            wasUpdated |= entity.CF_ImageFileName01 != taskViewModel.CF_ImageFileName01;
            wasUpdated |= entity.CF_ImageFileName02 != taskViewModel.CF_ImageFileName02;
            wasUpdated |= entity.CF_ImageFileName03 != taskViewModel.CF_ImageFileName03;
            wasUpdated |= entity.CF_ImageFileName04 != taskViewModel.CF_ImageFileName04;
            wasUpdated |= entity.CF_ImageFileName05 != taskViewModel.CF_ImageFileName05;
            wasUpdated |= entity.CF_ImageFileName06 != taskViewModel.CF_ImageFileName06;
            wasUpdated |= entity.CF_ImageFileName07 != taskViewModel.CF_ImageFileName07;
            wasUpdated |= entity.CF_ImageFileName08 != taskViewModel.CF_ImageFileName08;
            wasUpdated |= entity.CF_ImageFileName09 != taskViewModel.CF_ImageFileName09;
            wasUpdated |= entity.CF_ImageFileName10 != taskViewModel.CF_ImageFileName10;
            wasUpdated |= entity.CF_MandatoryImageFileName != taskViewModel.CF_MandatoryImageFileName;
            // CF_CompletedByApplicationVersion is not compared here, though
            // UpdateEntityFromViewModel copies it. A difference in that field alone therefore
            // triggers no write.
            wasUpdated |= entity.CF_CompletedAt != taskViewModel.CF_CompletedAt;
            wasUpdated |= entity.CF_CompletedBy != taskViewModel.CF_CompletedBy;
            wasUpdated |= entity.CF_SearchableCatalogItemId != taskViewModel.CF_SearchableCatalogItemId;
            wasUpdated |= entity.CF_CustomCollectableFreeTextField01 != taskViewModel.CF_CustomCollectableFreeTextField01;
            wasUpdated |= entity.CF_CustomCollectableFreeTextField02 != taskViewModel.CF_CustomCollectableFreeTextField02;
            wasUpdated |= entity.CF_CustomCollectableFreeTextField03 != taskViewModel.CF_CustomCollectableFreeTextField03;
            wasUpdated |= entity.CF_CustomCollectableFreeTextField04 != taskViewModel.CF_CustomCollectableFreeTextField04;
            wasUpdated |= entity.CF_CustomCollectableFreeTextField05 != taskViewModel.CF_CustomCollectableFreeTextField05;
            wasUpdated |= entity.CF_CustomCollectableDropdownField01CodeId != taskViewModel.CF_CustomCollectableDropdownField01CodeId;
            wasUpdated |= entity.CF_CustomCollectableDropdownField02CodeId != taskViewModel.CF_CustomCollectableDropdownField02CodeId;
            wasUpdated |= entity.CF_CustomCollectableDropdownField03CodeId != taskViewModel.CF_CustomCollectableDropdownField03CodeId;
            wasUpdated |= entity.CF_CustomCollectableDropdownField04CodeId != taskViewModel.CF_CustomCollectableDropdownField04CodeId;
            wasUpdated |= entity.CF_CustomCollectableDropdownField05CodeId != taskViewModel.CF_CustomCollectableDropdownField05CodeId;
            wasUpdated |= entity.CF_PricePerUnit != taskViewModel.CF_PricePerUnit;
            wasUpdated |= entity.CF_TaskCollectionNumber != taskViewModel.CF_TaskCollectionNumber;
            
            // The result is true when at least one listed field differs. Fields not listed never
            // cause a save.
            return wasUpdated;
        }

        /// <summary>
        /// Measurement values come from parsed text, so two values closer than this count as equal.
        /// </summary>
        private const double MeasurementComparisonEpsilon = 0.000001;

        /// <summary>
        /// A value set on one side only counts as changed; two values count as changed when they
        /// differ by more than MeasurementComparisonEpsilon.
        /// </summary>
        private static bool WasUpdated(double? entityValue, double? viewModelValue)
        {
            // If only one side has a value, the values differ. For example, (null, 2.5) returns
            // true and (null, null) returns false on the next line.
            if (entityValue.HasValue != viewModelValue.HasValue) return true;
            if (!entityValue.HasValue) return false;
            // This line runs only when both sides have values, so the null-forgiving operator on
            // the view model value is backed by the check above. For example, 2.0 against
            // 2.0000005 gives 5e-7, which is not over 1e-6, so the result is false.
            return Math.Abs(entityValue.Value - viewModelValue!.Value) > MeasurementComparisonEpsilon;
        }

        /// <summary>
        /// Copies every field compared by CheckIfViewModelUpdated_WithConnectionMutex, plus the
        /// application version of the completion, from the view model into the entity.
        /// </summary>
        private static void UpdateEntityFromViewModel(TaskViewModel taskViewModel, CollectableTaskEntity entity)
        {
            // Non-nullable view model flags such as CF_IsSubstitute are assigned into the entity's
            // nullable columns. After the first write a stored null becomes an explicit true or
            // false.
            entity.CF_IsSubstitute = taskViewModel.CF_IsSubstitute;
            entity.CF_WasSkipped = taskViewModel.CF_WasSkipped;
            entity.CF_ActualPrice = taskViewModel.CF_ActualPrice;
            entity.CF_ActualPriceValidTo = taskViewModel.CF_ActualPriceValidTo;
            entity.CF_ActualPriceValidFrom = taskViewModel.CF_ActualPriceValidFrom;
            entity.CF_RegularPrice = taskViewModel.CF_RegularPrice;
            entity.CF_PromoType1Id = taskViewModel.CF_PromoType1Id;
            entity.CF_PromoType2Id = taskViewModel.CF_PromoType2Id;
            entity.CF_PromoType3Id = taskViewModel.CF_PromoType3Id;
            entity.CF_PromoType1NumericValue = taskViewModel.CF_PromoType1NumericValue;
            entity.CF_PromoType2NumericValue = taskViewModel.CF_PromoType2NumericValue;
            entity.CF_PromoType3NumericValue = taskViewModel.CF_PromoType3NumericValue;
            entity.CF_PromoType1NumericValue2 = taskViewModel.CF_PromoType1NumericValue2;
            entity.CF_PromoType2NumericValue2 = taskViewModel.CF_PromoType2NumericValue2;
            entity.CF_PromoType3NumericValue2 = taskViewModel.CF_PromoType3NumericValue2;
            entity.CF_PromoType1NumericValue3 = taskViewModel.CF_PromoType1NumericValue3;
            entity.CF_PromoType2NumericValue3 = taskViewModel.CF_PromoType2NumericValue3;
            entity.CF_PromoType3NumericValue3 = taskViewModel.CF_PromoType3NumericValue3;
            entity.CF_PromoType1ValidFrom = taskViewModel.CF_PromoType1ValidFrom;
            entity.CF_PromoType2ValidFrom = taskViewModel.CF_PromoType2ValidFrom;
            entity.CF_PromoType3ValidFrom = taskViewModel.CF_PromoType3ValidFrom;
            entity.CF_PromoType1ValidTo = taskViewModel.CF_PromoType1ValidTo;
            entity.CF_PromoType2ValidTo = taskViewModel.CF_PromoType2ValidTo;
            entity.CF_PromoType3ValidTo = taskViewModel.CF_PromoType3ValidTo;
            entity.CF_PromoNote = taskViewModel.CF_PromoNote;
            entity.CF_PromoTypeFreeText = taskViewModel.CF_PromoTypeFreeText;
            entity.CF_IsPromoPrice = taskViewModel.CF_IsPromoPrice;
            entity.CF_IsPresent = taskViewModel.CF_IsPresent;
            entity.CF_Description = taskViewModel.CF_Description;
            entity.CF_NoOfFacings = taskViewModel.CF_NoOfFacings;
            entity.CF_ShelfNo = taskViewModel.CF_ShelfNo;
            entity.CF_RegalNo = taskViewModel.CF_RegalNo;
            entity.CF_CategoryId = taskViewModel.CF_CategoryId;
            entity.CF_CategoryOtherText = taskViewModel.CF_CategoryOtherText;
            entity.CF_RegularPriceIsMissing = taskViewModel.CF_RegularPriceIsMissing;
            entity.CF_NoOfLinearMetersOfShelf = taskViewModel.CF_NoOfLinearMetersOfShelf;
            entity.CF_Calibre = taskViewModel.CF_Calibre;
            entity.CF_CalibreFreeText = taskViewModel.CF_CalibreFreeText;
            entity.CF_Width = taskViewModel.CF_Width;
            entity.CF_Height = taskViewModel.CF_Height;
            entity.CF_Length = taskViewModel.CF_Length;
            entity.CF_Size = taskViewModel.CF_Size;
            entity.CF_SizeUnit = taskViewModel.CF_SizeUnit;
            entity.CF_Volume = taskViewModel.CF_Volume;
            entity.CF_VolumeUnit = taskViewModel.CF_VolumeUnit;
            entity.CF_PackageType = taskViewModel.CF_PackageType;
            entity.CF_PackageTypeCodeId = taskViewModel.CF_PackageTypeCodeId;
            entity.CF_VolumeUnitCodeId = taskViewModel.CF_VolumeUnitCodeId;
            entity.CF_Flavour = taskViewModel.CF_Flavour;
            entity.CF_Colour = taskViewModel.CF_Colour;
            entity.CF_Manufacturer = taskViewModel.CF_Manufacturer;
            entity.CF_CountryOfOrigin = taskViewModel.CF_CountryOfOrigin;
            entity.CF_CountryOfOriginCodeId = taskViewModel.CF_CountryOfOriginCodeId;
            entity.CF_QualityCodeId = taskViewModel.CF_QualityCodeId;
            entity.CF_EAN = taskViewModel.CF_EAN;
            entity.CF_Note = taskViewModel.CF_Note;
            entity.CF_IsPromoMaterialAvailableAtPOS = taskViewModel.CF_IsPromoMaterialAvailableAtPOS;
            entity.CF_ImageFileName01 = taskViewModel.CF_ImageFileName01;
            entity.CF_ImageFileName02 = taskViewModel.CF_ImageFileName02;
            entity.CF_ImageFileName03 = taskViewModel.CF_ImageFileName03;
            entity.CF_ImageFileName04 = taskViewModel.CF_ImageFileName04;
            entity.CF_ImageFileName05 = taskViewModel.CF_ImageFileName05;
            entity.CF_ImageFileName06 = taskViewModel.CF_ImageFileName06;
            entity.CF_ImageFileName07 = taskViewModel.CF_ImageFileName07;
            entity.CF_ImageFileName08 = taskViewModel.CF_ImageFileName08;
            entity.CF_ImageFileName09 = taskViewModel.CF_ImageFileName09;
            entity.CF_ImageFileName10 = taskViewModel.CF_ImageFileName10;
            entity.CF_MandatoryImageFileName = taskViewModel.CF_MandatoryImageFileName;
            entity.CF_CompletedAt = taskViewModel.CF_CompletedAt;
            entity.CF_CompletedBy = taskViewModel.CF_CompletedBy;
            // This is the one assignment whose field is not checked by the comparer. It is copied
            // only when some other field or a facing triggered the write.
            entity.CF_CompletedByApplicationVersion = taskViewModel.CF_CompletedByApplicationVersion;
            entity.CF_SearchableCatalogItemId = taskViewModel.CF_SearchableCatalogItemId;
            entity.CF_CustomCollectableFreeTextField01 = taskViewModel.CF_CustomCollectableFreeTextField01;
            entity.CF_CustomCollectableFreeTextField02 = taskViewModel.CF_CustomCollectableFreeTextField02;
            entity.CF_CustomCollectableFreeTextField03 = taskViewModel.CF_CustomCollectableFreeTextField03;
            entity.CF_CustomCollectableFreeTextField04 = taskViewModel.CF_CustomCollectableFreeTextField04;
            entity.CF_CustomCollectableFreeTextField05 = taskViewModel.CF_CustomCollectableFreeTextField05;
            entity.CF_CustomCollectableDropdownField01CodeId = taskViewModel.CF_CustomCollectableDropdownField01CodeId;
            entity.CF_CustomCollectableDropdownField02CodeId = taskViewModel.CF_CustomCollectableDropdownField02CodeId;
            entity.CF_CustomCollectableDropdownField03CodeId = taskViewModel.CF_CustomCollectableDropdownField03CodeId;
            entity.CF_CustomCollectableDropdownField04CodeId = taskViewModel.CF_CustomCollectableDropdownField04CodeId;
            entity.CF_CustomCollectableDropdownField05CodeId = taskViewModel.CF_CustomCollectableDropdownField05CodeId;
            entity.CF_PricePerUnit = taskViewModel.CF_PricePerUnit;
            entity.CF_TaskCollectionNumber = taskViewModel.CF_TaskCollectionNumber;
        }

        /// <summary>
        /// Facings are matched to stored rows by id. A different count, a facing without a stored
        /// row or a changed field counts as an update.
        /// </summary>
        private bool CheckIfCollectableFacingViewModelsUpdatedInternal(TaskViewModel taskViewModel,
            List<CollectableTaskFacingEntity> entities)
        {
            // A null facing collection is treated as empty. The count check catches added or
            // removed facings before any per-id lookup is done.
            var facingViewModels = taskViewModel.CollectableFacingViewModels?.ToList() ?? new List<CollectableFacingViewModel>();
            if (facingViewModels.Count != entities.Count) return true;

            // ToDictionary throws if two stored rows share an id or a stored id is null. The
            // null-forgiving operator only silences the compiler.
            var entitiesById = entities.ToDictionary(a => a.Id!);
            // A facing with a null id, or one whose id has no stored row, counts as an update. For
            // example, stored rows A and B against facings A and C have equal counts, but C is not
            // found, so the result is true.
            return facingViewModels.Any(a => a.Id == null
                                             || !entitiesById.TryGetValue(a.Id, out var entity)
                                             || CheckIfViewModelUpdatedInternal(a, entity));
        }

        /// <summary>
        /// Writes the task's facings: stored rows no longer on the task are deleted, new facings get
        /// an id and a row, and changed ones are rewritten. Must run inside the database mutex.
        /// </summary>
        private async Task UpdateFacingEntitiesFromViewModel_InsideDbMutexTask(SQLiteAsyncConnection conn,
            TaskViewModel taskViewModel, CollectableTaskEntity taskEntity, List<CollectableTaskFacingEntity> storedEntities)
        {
            // The same null-to-empty rule as the comparer applies, so a task whose facing
            // collection is null deletes every stored facing row.
            var facingViewModels = taskViewModel.CollectableFacingViewModels?.ToList() ?? new List<CollectableFacingViewModel>();

            // Only facings that already carry an id can keep a stored row. Every stored row whose
            // id is missing from this set is deleted before the inserts and updates run.
            var keptIds = facingViewModels.Where(a => a.Id != null).Select(a => a.Id).ToHashSet();
            foreach (var removedEntity in storedEntities.Where(a => !keptIds.Contains(a.Id)))
            {
                await conn.DeleteAsync(removedEntity);
            }

            foreach (var facingViewModel in facingViewModels)
            {
                // The stored row is looked up by id in the snapshot the caller loaded. Rows
                // deleted above are still in that list, but their ids match no current facing.
                var entity = storedEntities.FirstOrDefault(a => a.Id == facingViewModel.Id);
                var isNewFacing = entity == null;
                if (isNewFacing)
                {
                    // A facing that already has an id but no stored row keeps its id. Otherwise a
                    // new GUID string is made, and the creation time falls back to the current
                    // time.
                    entity = new CollectableTaskFacingEntity
                    {
                        Id = facingViewModel.Id ?? Guid.NewGuid().ToString(),
                        CF_CreatedAt = facingViewModel.CF_CreatedAt ?? DateTimeOffset.Now,
                        CF_CreatedBy = _activeUserInfo.ActiveUsername,
                    };
                    // The id is written back to the view model so the next comparison finds this
                    // row. Without it, every later save would see an id-less facing and insert
                    // another row.
                    facingViewModel.Id = entity.Id;
                }
                // The facing belongs to this task, so its ids follow the task's row.
                facingViewModel.TaskDefinitionId = taskEntity.Id;
                facingViewModel.AuditorBatchId = taskEntity.AuditorBatchId;

                // Existing facings that match their row are skipped entirely, so their
                // last-updated stamp stays as it was. New facings are always written.
                if (!isNewFacing && !CheckIfViewModelUpdatedInternal(facingViewModel, entity))
                    continue;

                entity.TaskDefinitionId = taskEntity.Id;
                entity.AuditorBatchId = taskEntity.AuditorBatchId;
                entity.ProjectFacingTypeId = facingViewModel.ProjectFacingTypeId;
                entity.ProjectFacingLocationId = facingViewModel.ProjectFacingLocationId;
                entity.ProjectAreaNameId = facingViewModel.ProjectAreaNameId;
                entity.ProjectAreaIndexId = facingViewModel.ProjectAreaIndexId;
                entity.FacingWidth = facingViewModel.FacingWidth;
                entity.FacingHeight = facingViewModel.FacingHeight;
                entity.FacingDepth = facingViewModel.FacingDepth;
                entity.CF_FacingShare = facingViewModel.CF_FacingShare;
                entity.CF_FacingTopShare = facingViewModel.CF_FacingTopShare;
                entity.CF_CountOfFacings = facingViewModel.CF_CountOfFacings;
                entity.CF_TotalStock = facingViewModel.CF_TotalStock;
                entity.CF_LocationMandatoryImageFileName = facingViewModel.CF_LocationMandatoryImageFileName;
                // The audit stamp is set only on facings actually written, using the active user's
                // name.
                entity.CF_LastUpdatedAt = DateTimeOffset.Now;
                entity.CF_LastUpdatedBy = _activeUserInfo.ActiveUsername;

                // InsertOrReplaceAsync covers both new and existing facings, because the row is
                // keyed by the id set above.
                await conn.InsertOrReplaceAsync(entity);
            }
        }

        /// <summary>
        /// Attaches facing view models to the task newest first, the order the task page shows.
        /// </summary>
        private static void AttachFacingViewModels(TaskViewModel taskViewModel, List<CollectableFacingViewModel> taskFacingViewModels)
        {
            // The facings are ordered by CF_CreatedAt, descending. Null creation times sort as the
            // smallest value, so facings without one end up last.
            foreach (var taskFacingViewModel in taskFacingViewModels.OrderByDescending(a => a.CF_CreatedAt))
            {
                // Each facing receives its task before it is added to the collection, so it
                // already refers to the task when the collection changes.
                taskFacingViewModel.SetTaskViewModelForAlreadyCollectedFacingBeforeAttachingToBindingContext(taskViewModel);
                taskViewModel.CollectableFacingViewModels.Add(taskFacingViewModel);
            }
        }

        /// <summary>
        /// Returns true when the task row is missing or any compared task field differs. Facings
        /// are not considered here; CheckIfCollectableFacingViewModelUpdated covers them.
        /// </summary>
        public async Task<bool> CheckIfViewModelUpdated(TaskViewModel taskViewModel, CancellationToken cancellationToken = default)
        {
            return await ExecuteAsync(async (conn, ct) =>
                {
                    // The row is looked up by primary key; a missing row gives null.
                    var entity = await conn.FindAsync<CollectableTaskEntity>(taskViewModel.Id);
                    // A task that was never stored differs from the store by definition.
                    if (entity == null)
                        return true;

                    return CheckIfViewModelUpdated_WithConnectionMutex(taskViewModel, entity);
                },
                ensureInitialized: true,
                caller: nameof(CheckIfViewModelUpdated),
                timeoutInSec: 30,
                cancellationToken: cancellationToken);
        }

        public async Task<bool> CheckIfCollectableFacingViewModelUpdated(TaskViewModel taskViewModel,
            CancellationToken cancellationToken = default)
        {
            // Returns true when the stored facings of this task differ from the view model's
            // facings in count, id or any compared field.
            return await ExecuteAsync(async (conn, ct) =>
                {
                    // Stored facings are selected by TaskDefinitionId, the same filter the save
                    // and reset paths use, so all three see the same set of rows.
                    var entities = await conn.Table<CollectableTaskFacingEntity>()
                        .Where(a => a.TaskDefinitionId == taskViewModel.Id)
                        .ToListAsync();

                    return CheckIfCollectableFacingViewModelsUpdatedInternal(taskViewModel, entities);
                },
                ensureInitialized: true,
                caller: nameof(CheckIfCollectableFacingViewModelUpdated),
                timeoutInSec: 30,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Stores the task and its facings when they differ from the stored rows and flags the
        /// task for the next upload. A task created on the device ("lgid:" id) gets its row on the
        /// first call.
        /// </summary>
        public async Task CheckAndUpdateTaskEntityFromViewModelAsync(TaskViewModel taskViewModel,
            CancellationToken cancellationToken = default)
        {
            await ExecuteAsync(async (conn, ct) =>
                {
                    // This lookup decides between creating and updating the task row. All the work
                    // below runs inside the same delegate.
                    var taskEntity = await conn.FindAsync<CollectableTaskEntity>(taskViewModel.Id);
                    var isNewTask = taskEntity == null;
                    if (isNewTask)
                    {
                        // Only ids carrying CollectableTaskEntity.LocalGeneratedIdPrefix may be
                        // created here. Any other id that is missing from the store throws, and
                        // nothing is written.
                        if (!taskViewModel.Id.StartsWith(CollectableTaskEntity.LocalGeneratedIdPrefix))
                            throw new InvalidOperationException($"There is no {nameof(CollectableTaskEntity)} with id {taskViewModel.Id} ");

                        taskEntity = new CollectableTaskEntity
                        {
                            Id = taskViewModel.Id,
                            AuditorBatchId = taskViewModel.ActiveBatchViewModel.Id,
                            CF_IsCreatedByAuditorApp = taskViewModel.CF_IsCreatedByAuditorApp,
                            CF_CreatedByAuditorAppTaskGuid = taskViewModel.CF_CreatedByAuditorAppTaskGuid,
                            CF_CreatedBy = taskViewModel.CF_CreatedBy,
                            CF_CreatedAt = taskViewModel.CF_CreatedAt,
                            BatchInsertOrderIndex = int.MaxValue, // the order of tasks created on the device is not known
                        };
                    }

                    var facingEntities = await conn.Table<CollectableTaskFacingEntity>()
                        .Where(a => a.TaskDefinitionId == taskViewModel.Id)
                        .ToListAsync();

                    // A new task always counts as changed. The null-forgiving operator is backed
                    // by the branch above, which either assigns the entity or throws.
                    var wasTaskUpdated = isNewTask || CheckIfViewModelUpdated_WithConnectionMutex(taskViewModel, taskEntity!);
                    // Facings are compared against the rows loaded before any write, and the same
                    // list is later used as the stored snapshot for syncing.
                    var wereFacingsUpdated = CheckIfCollectableFacingViewModelsUpdatedInternal(taskViewModel, facingEntities);
                    // When nothing differs, nothing is written, the upload flag is left alone and
                    // LastUpdateOfTaskOrBatch is not touched.
                    if (!wasTaskUpdated && !wereFacingsUpdated)
                        return;

                    // The task row is rewritten and flagged for upload even when only facings
                    // changed, so a facing edit alone still marks the task as changed since the
                    // last upload.
                    UpdateEntityFromViewModel(taskViewModel, taskEntity!);
                    taskEntity!.CF_LastUpdatedAt = DateTimeOffset.Now;
                    taskEntity.CF_LastUpdatedBy = _activeUserInfo.ActiveUsername;
                    taskEntity.WasChangedSinceLastUpload = true;
                    // InsertOrReplaceAsync is used because the row may be the new one built above.
                    await conn.InsertOrReplaceAsync(taskEntity);

                    // The task row is written before its facings, whose TaskDefinitionId and
                    // AuditorBatchId are taken from this entity.
                    await UpdateFacingEntitiesFromViewModel_InsideDbMutexTask(conn, taskViewModel, taskEntity, facingEntities);

                    // The timestamp is updated only after both the task and its facings were
                    // written without throwing.
                    TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
                },
                ensureInitialized: true,
                caller: nameof(CheckAndUpdateTaskEntityFromViewModelAsync),
                timeoutInSec: 30,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Writes the batch's local data (its completion) when it differs from the stored row and
        /// flags the batch for the next upload.
        /// </summary>
        public async Task CheckAndUpdateBatchEntityFromViewModelAsync(ActiveBatchViewModel activeBatchViewModel,
            CancellationToken cancellationToken = default)
        {
            await ExecuteAsync(async (conn, ct) =>
                {
                    // Unlike a task, a missing batch is never created here and always throws.
                    var batchEntity = await conn.FindAsync<CollectableAuditorBatchEntity>(activeBatchViewModel.Id);
                    if (batchEntity == null)
                        throw new InvalidOperationException($"There is no {nameof(ActiveBatchViewModel)} with id {activeBatchViewModel.Id} ");

                    // Only the completion time and completer are compared. When both match, the
                    // method returns without writing or flagging anything.
                    if (batchEntity.CF_CompletedAt == activeBatchViewModel.CF_CompletedAt &&
                        batchEntity.CF_CompletedBy == activeBatchViewModel.CF_CompletedBy)
                        return;

                    batchEntity.CF_CompletedAt = activeBatchViewModel.CF_CompletedAt;
                    batchEntity.CF_CompletedBy = activeBatchViewModel.CF_CompletedBy;
                    batchEntity.WasChangedSinceLastUpload = true;
                    // UpdateAsync is enough, because the row is known to exist from the lookup
                    // above.
                    await conn.UpdateAsync(batchEntity);

                    // The view model's flag is set to match the entity, so the caller sees the
                    // pending upload without reloading.
                    activeBatchViewModel.WasChangedSinceLastUpload = true;
                    TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
                },
                ensureInitialized: true,
                caller: nameof(CheckAndUpdateBatchEntityFromViewModelAsync),
                timeoutInSec: 30,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Puts the stored values of the task and its facings back into the view model when they
        /// differ. A task that was never stored has nothing to go back to and counts as matching.
        /// </summary>
        public async Task<bool> ResetViewModelFromLocalRepositoryAsync(TaskViewModel taskViewModel,
            CancellationToken cancellationToken = default)
        {
            // Returns true when the view model already matches the store, or when there is no row.
            // Returns false after the view model has been overwritten with the stored values.
            return await ExecuteAsync(async (conn, ct) =>
                {
                    var taskEntity = await conn.FindAsync<CollectableTaskEntity>(taskViewModel.Id);
                    if (taskEntity == null)
                        return true;

                    // Facings are loaded before the comparison because a facing difference alone
                    // is enough to trigger a reset.
                    var facingEntities = await conn.Table<CollectableTaskFacingEntity>()
                        .Where(a => a.TaskDefinitionId == taskViewModel.Id)
                        .ToListAsync();

                    if (!CheckIfViewModelUpdated_WithConnectionMutex(taskViewModel, taskEntity) &&
                        !CheckIfCollectableFacingViewModelsUpdatedInternal(taskViewModel, facingEntities))
                        return true;

                    // AutoMapper's Map(source, destination) fills the existing view model instead
                    // of creating a new one, so anything that holds this instance sees the stored
                    // values.
                    _mapper.Map(taskEntity, taskViewModel);

                    // The old facing view models are discarded and replaced by new instances
                    // mapped from the stored rows, attached newest first.
                    taskViewModel.CollectableFacingViewModels.Clear();
                    AttachFacingViewModels(taskViewModel, _mapper.Map<List<CollectableFacingViewModel>>(facingEntities));

                    // Derived properties are recomputed only after both the task fields and the
                    // facings are back in place.
                    taskViewModel.RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated();
                    return false;
                },
                ensureInitialized: true,
                caller: nameof(ResetViewModelFromLocalRepositoryAsync),
                timeoutInSec: 30,
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Inserts a user-batch association row only when none exists for this batch and user pair,
        /// so repeated calls leave a single row.
        /// </summary>
        public async Task EnsureBatchAssociatedWithUserAsync(
            Guid batchId,
            string? userId,
            CancellationToken cancellationToken)
        {
            await ExecuteAsync(async (conn, ct) =>
                {
                    // The Guid is turned into its default string form, and the lookup and insert
                    // both use that form, so they agree with each other.
                    var auditorBatchId = batchId.ToString();
                    // Zkontroluj, zda už existuje záznam pro tuto kombinaci userId + batchId
                    var existingAssociation = await conn.Table<UserBatchAssociationEntity>()
                        .Where(a => a.AuditorBatchId == auditorBatchId && a.UserId == userId)
                        .FirstOrDefaultAsync();

                    if (existingAssociation == null)
                    {
                        // Pokud záznam neexistuje, vložíme jej
                        var associationEntity = new UserBatchAssociationEntity
                        {
                            AuditorBatchId = auditorBatchId,
                            UserId = userId
                        };
                        await conn.InsertAsync(associationEntity);
                    }
                }, 
                ensureInitialized: true,
                cancellationToken: cancellationToken,
                caller: nameof(EnsureBatchAssociatedWithUserAsync),
                timeoutInSec: 30);
        }

        

        /// <summary>
        /// Null until a task or batch write succeeds on this instance; afterwards it holds the time
        /// of the latest such write.
        /// </summary>
        public DateTimeOffset? LastUpdateOfTaskOrBatch { get; private set; }

        /// <summary>
        /// Called at the end of both update methods after their writes. Being virtual, it can be
        /// overridden by a derived class.
        /// </summary>
        protected virtual void TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex()
        {
            LastUpdateOfTaskOrBatch = DateTimeOffset.Now;
        }

        /// <summary>
        /// Retrieve a TaskViewModel basing by ID of task definition form TaskBasicInfoViewModel
        /// </summary>
        public async Task<TaskViewModel> GetTaskViewModelAsync(TaskBasicInfoViewModel taskBasicInfo, 
            ActiveBatchViewModel activeBatchViewModel,
            CancellationToken cancellationToken = default)
        {
            // Builds the task from its stored row and facings when a row exists. Otherwise it maps
            // the task from the basic info with no facings. In both cases the batch, the facings
            // and the basic info are then attached before derived properties are recalculated.
            var result = await ExecuteAsync<TaskViewModel>(
                 async (conn, ct) =>
                 {
                     // The stopwatch and method name feed the local log function below, which
                     // traces the elapsed milliseconds at each step.
                     var sw = Stopwatch.StartNew();
                     var methodName = $"GetTaskViewModelAsync {taskBasicInfo.Id}";
                     
                     var taskFacingViewModels = new List<CollectableFacingViewModel>();

                    // The lookup key is the basic info's id, the same id the facing query and the
                    // later saves use.
                    var collectableTaskEntity = await conn.Table<CollectableTaskEntity>()
                        .FirstOrDefaultAsync(a => a.Id == taskBasicInfo.Id);

                    TaskViewModel? taskViewModel;
                    if (collectableTaskEntity != null)
                    {
                        log("Entity Loaded");
                         
                        taskViewModel = _mapper.Map<CollectableTaskEntity, TaskViewModel>(collectableTaskEntity);
                        
                        // The loaded entity, and below its facing rows, are handed to the view
                        // model as they were read from the store. The null-conditional guards
                        // against a null mapping result.
                        taskViewModel?.SetOriginalEntity(collectableTaskEntity);

                        log("Entity Mapped");

                        var collectableTaskFacingEntities = await conn.Table<CollectableTaskFacingEntity>()
                            .Where(a => a.TaskDefinitionId == taskBasicInfo.Id)
                            .ToListAsync();
                        
                        taskViewModel?.SetOriginalFacingEntities(collectableTaskFacingEntities);
                        
                        log("Facings Loaded");
                        
                        taskFacingViewModels = _mapper.Map<List<CollectableFacingViewModel>>(collectableTaskFacingEntities);

                        log("Facings Mapped");
                    }
                    else
                    {
                        // A task never stored is built from its basic info alone, with no original
                        // entity and an empty facing list.
                        taskViewModel = _mapper.Map<TaskBasicInfoViewModel, TaskViewModel>(taskBasicInfo);
                        
                    }

                    if (taskViewModel == null)
                        throw new InvalidOperationException($"taskViewModel == null - vm should have been either found and mapped or created. Entity='{collectableTaskEntity}', TaskBasicInfo='{taskBasicInfo}'");

                    // ActiveBatchViewModel must be set here because
                    // CheckAndUpdateTaskEntityFromViewModelAsync reads its Id when it first stores
                    // a new task.
                    taskViewModel.ActiveBatchViewModel = activeBatchViewModel;


                    // Attach facings to task view model - must attach in reverse order so they are newest first
                    AttachFacingViewModels(taskViewModel, taskFacingViewModels);

                    log("Facings Attached");

                    // The basic info is applied after the facings are attached and before the
                    // recalculation, so the recalculation sees both.
                    taskViewModel.SetTaskBasicInfo(taskBasicInfo);

                    taskViewModel.RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated();

                    log("RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated ");

                    // The local function captures sw and methodName; C# allows calling it above
                    // its declaration.
                    void log(string fase)
                    {
                        logger.Trace($"{methodName} {fase} {sw.ElapsedMilliseconds} ms");
                    }
                    
                    return taskViewModel;
                }, 
                ensureInitialized: true,
                cancellationToken: cancellationToken,
                caller: nameof(GetTaskViewModelAsync),
                timeoutInSec: 30);


            // A null result from ExecuteAsync becomes an empty TaskViewModel, so callers never
            // receive null.
            return result ?? new TaskViewModel();
        }
    }
}
