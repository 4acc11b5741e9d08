/*
 * Builds the in-memory model of one locally stored auditor batch from the SQLite database. It
 * loads the batch row, its tasks in insert order, the distinct facing combinations already
 * recorded, and every per-batch lookup list (promo types, facing types and locations, areas,
 * countries, three category levels, quality codes, package types, units, ten characteristic lists,
 * modules, product groups, catalog items and five custom dropdowns). AutoMapper turns each entity
 * list into view models, which are attached to an ActiveBatchViewModel. The sync-status flags are
 * then derived. Finally the tasks and visited facing combinations are handed to the view model,
 * which wires them to the lookup lists.
 */
using AutoMapper;
using Cenovka.Model;
using Cenovka.ViewModels;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using mikonboard.shared.xapps;

namespace ZenbeFen.Services
{
    public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
    {
        /// <summary>
        /// Returns null when no batch row has the given id; otherwise returns the fully populated
        /// view model. The database work runs inside ExecuteAsync, which receives the method name,
        /// a boolean, the number 30 and the caller's cancellation token.
        /// </summary>
        public async Task<ActiveBatchViewModel> GetActiveBatchViewModelOrDefaultAsync(string id, CancellationToken cancellationToken = new CancellationToken())
        {
            return await ExecuteAsync(async (conn, ct) =>
            {
                // FindAsync looks the row up by primary key and yields null when no row matches,
                // which is the "OrDefault" case handled next.
                var batchEntity = await conn.FindAsync<CollectableAuditorBatchEntity>(id);

                if (batchEntity == null) return null;

                var activeBatchViewModel = new ActiveBatchViewModel();
                // Maps into the instance just created. The batch-level fields such as
                // ServerCompletedAt, WasChangedSinceLastUpload and IsUsingTaskCollectionNumber are
                // read from it further down.
                activeBatchViewModel = _mapper.Map(batchEntity, activeBatchViewModel);


                try
                {
                    // Raw SQL selecting only the listed columns, so any other property of
                    // CollectableTaskEntity keeps its default value on the loaded objects. The
                    // single ? placeholder is bound to id. Ordering by BatchInsertOrderIndex keeps
                    // tasks in the order they were added to the batch, and that order is passed on
                    // to the view model.
                    var dummyCollectableTaskEntities = await conn.QueryAsync<CollectableTaskEntity>($@"Select
                    Id,
                    AuditorBatchId,
                    SkuPrimaryEan,
                    SkuOtherEans,
                    SkuNote,
                    SkuDescription,
                    SkuUnit,
                    SkuExpectedPrice,
                    SkuActualPrice,
                    SkuRegularPrice,
                    SkuSupplierName,
                    SkuCategoryL3,
                    SkuVolume,
                    BatchInsertOrderIndex,
                    CF_CompletedBy,
                    CF_CreatedBy,
                    CF_IsCreatedByAuditorApp,
                    SerializedCompletedAt,
                    SerializedCF_CreatedAt,
                    CF_CompletedByApplicationVersion,
                    CF_Description,
                    CF_IsPromoPrice,
                    CF_EAN,
                    CF_WasSkipped,
                    CF_TaskCollectionNumber
                     from {nameof(CollectableTaskEntity)}
                    where {nameof(CollectableTaskEntity.AuditorBatchId)} = ? order by {nameof(CollectableTaskEntity.BatchInsertOrderIndex)}", id);

                    // These task view models are used twice below: once to compute the L3
                    // filtering categories and once to set the batch's tasks.
                    var taskViewModels = _mapper.Map<List<CollectableTaskEntity>, List<TaskBasicInfoViewModel>>(dummyCollectableTaskEntities);
                    // A collection number is shown only when the batch flag is true and the task's
                    // number is positive; a null flag counts as false. For example, number 3 with
                    // the flag true is visible, number 0 is hidden, and a null number is hidden
                    // because the lifted comparison null > 0 evaluates to false.
                    taskViewModels.ForEach(a => a.IsTaskCollectionNumberVisible = (
                        a.CF_TaskCollectionNumber > 0 &&
                        a.CF_TaskCollectionNumber != null &&
                        activeBatchViewModel.IsUsingTaskCollectionNumber.GetValueOrDefault(false)));

                    // Collects each distinct combination of area name, area index, facing type,
                    // facing location and mandatory image file name already recorded for this
                    // batch. Rows without a facing type, or whose location is null or an empty
                    // string, are excluded. Area name and area index are not filtered, so they can
                    // be null or blank here.
                    var dummyTaskFacingEntitiesForDistinct = await conn.QueryAsync<CollectableTaskFacingEntity>($@"select distinct 
                        ProjectAreaNameId,
                        ProjectAreaIndexId,
                        ProjectFacingTypeId,
                        ProjectFacingLocationId, 
                        CF_LocationMandatoryImageFileName 
                        from {nameof(CollectableTaskFacingEntity)}
                        where {nameof(CollectableTaskFacingEntity.AuditorBatchId)} = ? and 
                        {nameof(CollectableTaskFacingEntity.ProjectFacingTypeId)} is not null and
                        {nameof(CollectableTaskFacingEntity.ProjectFacingLocationId)} is not null and {nameof(CollectableTaskFacingEntity.ProjectFacingLocationId)} != ''
                        ", id);

                    // These combinations drive the sentinel insertions for areas below and are
                    // passed to ResolveDependenciesAndSetAllTasks at the end.
                    var visitedFacingTypeLocationAndImageCollection = _mapper.Map<List<CollectableTaskFacingEntity>, List<FacingTypeLocationAndImageTuple>>(dummyTaskFacingEntitiesForDistinct);

                    // Promo types are ordered by UploadOrderIndex first and by EntryLabel only to
                    // break ties. Most other lookups below are ordered by EntryLabel or Label
                    // alone.
                    var promoTypeEntities = await conn.Table<PromoTypeEntity>().Where(a => a.BatchId == id).OrderBy(a => a.UploadOrderIndex).ThenBy(a => a.EntryLabel).ToListAsync();
                    var promoTypeViewModels = _mapper.Map<List<PromoTypeEntity>, List<PromoTypeViewModel>>(promoTypeEntities);

                    var facingTypeEntities = await conn.Table<FacingTypeEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var facingTypeViewModels = _mapper.Map<List<FacingTypeEntity>, List<FacingTypeViewModel>>(facingTypeEntities);

                    var facingLocationEntities = await conn.Table<FacingLocationEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var facingLocationViewModels = _mapper.Map<List<FacingLocationEntity>, List<FacingLocationViewModel>>(facingLocationEntities);

                    var areaNameEntities = await conn.Table<AreaNameEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var areanameViewModels = _mapper.Map<List<AreaNameEntity>, List<AreaNameViewModel>>(areaNameEntities);

                    // If any recorded combination has a null, empty or whitespace area name,
                    // AreaNameViewModel.Empty is put at position 0. A blank area then appears
                    // first in the list and can be matched by those combinations.
                    if (visitedFacingTypeLocationAndImageCollection.Any(a => string.IsNullOrWhiteSpace(a.ProjectAreaNameId)))
                    {
                        areanameViewModels.Insert(0, AreaNameViewModel.Empty);
                    }

                    var areaIndexEntities = await conn.Table<AreaIndexEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var areaIndexViewModels = _mapper.Map<List<AreaIndexEntity>, List<AreaIndexViewModel>>(areaIndexEntities);
                    // Same rule as for area names, applied to the area index: a blank index in any
                    // recorded combination adds AreaIndexViewModel.Empty at the head of the list.
                    if (visitedFacingTypeLocationAndImageCollection.Any(a => string.IsNullOrWhiteSpace(a.ProjectAreaIndexId)))
                    {
                        areaIndexViewModels.Insert(0, AreaIndexViewModel.Empty);
                    }
                    

                    var countryEntities = await conn.Table<CountryEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var countryViewModels = _mapper.Map<List<CountryEntity>, List<CountryViewModel>>(countryEntities);

                    // All three category levels are loaded before any linking, because each level
                    // is resolved against the level above it.
                    var categoryL3Entities = await conn.Table<CategoryL3Entity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var categoryL2Entities = await conn.Table<CategoryL2Entity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var categoryL1Entities = await conn.Table<CategoryL1Entity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    
                    var categoryL3ViewModels = _mapper.Map<List<CategoryL3Entity>, List<CategoryL3ViewModel>>(categoryL3Entities);
                    var categoryL2ViewModels = _mapper.Map<List<CategoryL2Entity>, List<CategoryL2ViewModel>>(categoryL2Entities);
                    var categoryL1ViewModels = _mapper.Map<List<CategoryL1Entity>, List<CategoryL1ViewModel>>(categoryL1Entities);
                    if (categoryL3ViewModels != null && categoryL2ViewModels != null && categoryL1ViewModels != null)
                    {
                        // ToDictionary throws an ArgumentException if two L2 rows share a
                        // ServerId, and an ArgumentNullException if a ServerId is null. Either
                        // exception reaches the catch block below and is rethrown.
                        Dictionary<string,CategoryL2ViewModel> categoryL2ViewModelsLookuphDictionary = categoryL2ViewModels.ToDictionary(a => a.ServerId, a => a);
                        Dictionary<string,CategoryL1ViewModel> categoryL1ViewModelsLookuphDictionary = categoryL1ViewModels.ToDictionary(a => a.ServerId, a => a);

                        // Each L3 entry points to its L2 parent by L2CategoryId. When no L2 has
                        // that ServerId, CategoryL2 keeps whatever the mapper set. A null
                        // L2CategoryId makes TryGetValue throw.
                        foreach (var categoryL3ViewModel in categoryL3ViewModels)
                        {
                            var hasValue = categoryL2ViewModelsLookuphDictionary.TryGetValue(categoryL3ViewModel.L2CategoryId, out var l2Category);
                            if (hasValue)
                                categoryL3ViewModel.CategoryL2 = l2Category;
                        }

                        // The same linking one level up: each L2 gets its L1 parent through
                        // L1CategoryId. Together with the loop above, this gives L3 → L2 → L1
                        // navigation on shared instances.
                        foreach (var categoryL2ViewModel in categoryL2ViewModels)
                        {
                            var hasValue = categoryL1ViewModelsLookuphDictionary.TryGetValue(categoryL2ViewModel.L1CategoryId, out var l1Category);
                            if (hasValue)
                                categoryL2ViewModel.CategoryL1 = l1Category;
                        }
                    }

                    var qualityCodeEntities = await conn.Table<QualityCodeEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var qualityCodeViewModels = _mapper.Map<List<QualityCodeEntity>, List<QualityCodeViewModel>>(qualityCodeEntities);

                    var packageTypeEntities = await conn.Table<PackageTypeEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var packageTypeViewModels = _mapper.Map<List<PackageTypeEntity>, List<PackageTypeViewModel>>(packageTypeEntities);

                    var projectUnitEntities = await conn.Table<ProjectUnitEntity>().Where(a => a.BatchId == id).OrderBy(a => a.EntryLabel).ToListAsync();
                    var projectUnitViewModels = _mapper.Map<List<ProjectUnitEntity>, List<ProjectUnitViewModel>>(projectUnitEntities);

                    // The ten characteristic lists, modules and product groups are ordered by
                    // Label, not EntryLabel.
                    var characteristic1Entities = await conn.Table<Characteristic1Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic1ViewModels = _mapper.Map<List<Characteristic1Entity>, List<Characteristic1ViewModel>>(characteristic1Entities);

                    var characteristic2Entities = await conn.Table<Characteristic2Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic2ViewModels = _mapper.Map<List<Characteristic2Entity>, List<Characteristic2ViewModel>>(characteristic2Entities);

                    var characteristic3Entities = await conn.Table<Characteristic3Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic3ViewModels = _mapper.Map<List<Characteristic3Entity>, List<Characteristic3ViewModel>>(characteristic3Entities);

                    var characteristic4Entities = await conn.Table<Characteristic4Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic4ViewModels = _mapper.Map<List<Characteristic4Entity>, List<Characteristic4ViewModel>>(characteristic4Entities);

                    var characteristic5Entities = await conn.Table<Characteristic5Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic5ViewModels = _mapper.Map<List<Characteristic5Entity>, List<Characteristic5ViewModel>>(characteristic5Entities);

                    var characteristic6Entities = await conn.Table<Characteristic6Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic6ViewModels = _mapper.Map<List<Characteristic6Entity>, List<Characteristic6ViewModel>>(characteristic6Entities);

                    var characteristic7Entities = await conn.Table<Characteristic7Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic7ViewModels = _mapper.Map<List<Characteristic7Entity>, List<Characteristic7ViewModel>>(characteristic7Entities);

                    var characteristic8Entities = await conn.Table<Characteristic8Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic8ViewModels = _mapper.Map<List<Characteristic8Entity>, List<Characteristic8ViewModel>>(characteristic8Entities);

                    var characteristic9Entities = await conn.Table<Characteristic9Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic9ViewModels = _mapper.Map<List<Characteristic9Entity>, List<Characteristic9ViewModel>>(characteristic9Entities);

                    var characteristic10Entities = await conn.Table<Characteristic10Entity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var characteristic10ViewModels = _mapper.Map<List<Characteristic10Entity>, List<Characteristic10ViewModel>>(characteristic10Entities);

                    var moduleEntities = await conn.Table<ModuleEntity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();
                    var moduleViewModels = _mapper.Map<List<ModuleEntity>, List<ModuleViewModel>>(moduleEntities);

                    var productGroupEntities = await conn.Table<ProductGroupEntity>().Where(a => a.BatchId == id).OrderBy(a => a.Label).ToListAsync();

                    var productGroupViewModels = _mapper.Map<List<ProductGroupEntity>, List<ProductGroupViewModel>>(productGroupEntities);

                    // Catalog items get no OrderBy, so their order is whatever SQLite returns.
                    var searchableCatalogItemEntities = await conn.Table<SearchableCatalogItemEntity>().Where(a => a.BatchId == id).ToListAsync();
                    var searchableCatalogItemViewModels = _mapper.Map<List<SearchableCatalogItemEntity>, List<SearchableCatalogItemViewModel>>(searchableCatalogItemEntities);

                    // All five custom dropdowns come from the one
                    // CustomCollectableDropdownOptionEntity table and are told apart by
                    // DropdownIndex 1 to 5. Each is ordered by EntryLabel.
                    var customDropdown01Labels = await conn.Table<CustomCollectableDropdownOptionEntity>().Where(a => a.BatchId == id && a.DropdownIndex == 1).OrderBy(a => a.EntryLabel).ToListAsync();
                    var customDropdown01LabelModels = _mapper.Map<List<CustomCollectableDropdownOptionEntity>, List<CustomCollectableDropdownOptionViewModel>>(customDropdown01Labels);

                    var customDropdown02Labels = await conn.Table<CustomCollectableDropdownOptionEntity>().Where(a => a.BatchId == id && a.DropdownIndex == 2).OrderBy(a => a.EntryLabel).ToListAsync();
                    var customDropdown02LabelModels = _mapper.Map<List<CustomCollectableDropdownOptionEntity>, List<CustomCollectableDropdownOptionViewModel>>(customDropdown02Labels);

                    var customDropdown03Labels = await conn.Table<CustomCollectableDropdownOptionEntity>().Where(a => a.BatchId == id && a.DropdownIndex == 3).OrderBy(a => a.EntryLabel).ToListAsync();
                    var customDropdown03LabelModels = _mapper.Map<List<CustomCollectableDropdownOptionEntity>, List<CustomCollectableDropdownOptionViewModel>>(customDropdown03Labels);

                    var customDropdown04Labels = await conn.Table<CustomCollectableDropdownOptionEntity>().Where(a => a.BatchId == id && a.DropdownIndex == 4).OrderBy(a => a.EntryLabel).ToListAsync();
                    var customDropdown04LabelModels = _mapper.Map<List<CustomCollectableDropdownOptionEntity>, List<CustomCollectableDropdownOptionViewModel>>(customDropdown04Labels);

                    var customDropdown05Labels = await conn.Table<CustomCollectableDropdownOptionEntity>().Where(a => a.BatchId == id && a.DropdownIndex == 5).OrderBy(a => a.EntryLabel).ToListAsync();
                    var customDropdown05LabelModels = _mapper.Map<List<CustomCollectableDropdownOptionEntity>, List<CustomCollectableDropdownOptionViewModel>>(customDropdown05Labels);

                    // Logs the row count of each larger list together with the batch id as one
                    // JSON object.
                    Log.Default.LogVerbose($"GetActiveBatchViewModelOrDefaultAsync : stats {JsonConvert.SerializeObject(new { ModuleCount = moduleEntities.Count, ProductGroupCount = productGroupEntities.Count, Characteristic10Count = characteristic10Entities.Count, Characteristic9Count = characteristic9Entities.Count, Characteristic8Count = characteristic8Entities.Count, Characteristic7Count = characteristic7Entities.Count, Characteristic6Count = characteristic6Entities.Count, Characteristic5Count = characteristic5Entities.Count, Characteristic4Count = characteristic4Entities.Count, Characteristic3Count = characteristic3Entities.Count, Characteristic2Count = characteristic2Entities.Count, Characteristic1Count = characteristic1Entities.Count, SearchableCatalogItemCount = searchableCatalogItemEntities.Count, id })}");

                    // The active username comes from the injected user info, not from the
                    // database.
                    activeBatchViewModel.ActiveUsername = _activeUserInfo.ActiveUsername;
                    activeBatchViewModel.PromoTypeViewModels = promoTypeViewModels;
                    activeBatchViewModel.FacingTypeViewModels = facingTypeViewModels;
                    // The working list and the "Original" list receive the same list instance. Any
                    // in-place change to one, such as an insert or remove, is seen through the
                    // other until one property is given a new list. The same holds for facing
                    // locations, area names and area indexes below.
                    activeBatchViewModel.FacingTypeOriginalViewModels = facingTypeViewModels;
                    activeBatchViewModel.FacingLocationViewModels = facingLocationViewModels;
                    activeBatchViewModel.FacingLocationOriginalViewModels = facingLocationViewModels;
                    // Includes AreaNameViewModel.Empty at index 0 when it was inserted above; the
                    // "Original" list has it too.
                    activeBatchViewModel.AreaNameViewModels = areanameViewModels;
                    activeBatchViewModel.AreaNameOriginalViewModels = areanameViewModels;
                    activeBatchViewModel.AreaIndexViewModels = areaIndexViewModels;
                    activeBatchViewModel.AreaIndexOriginalViewModels = areaIndexViewModels;
                    activeBatchViewModel.CountryViewModels = countryViewModels;
                    activeBatchViewModel.CategoryL3ViewModels = categoryL3ViewModels;
                    activeBatchViewModel.CategoryL2ViewModels = categoryL2ViewModels;
                    activeBatchViewModel.CategoryL1ViewModels = categoryL1ViewModels;
                    activeBatchViewModel.PackageTypeViewModels = packageTypeViewModels;
                    activeBatchViewModel.QualityCodeViewModels = qualityCodeViewModels;
                    activeBatchViewModel.ProjectUnitViewModels = projectUnitViewModels;
                    activeBatchViewModel.Characteristic1ViewModels = characteristic1ViewModels;
                    activeBatchViewModel.Characteristic2ViewModels = characteristic2ViewModels;
                    activeBatchViewModel.Characteristic3ViewModels = characteristic3ViewModels;
                    activeBatchViewModel.Characteristic4ViewModels = characteristic4ViewModels;
                    activeBatchViewModel.Characteristic5ViewModels = characteristic5ViewModels;
                    activeBatchViewModel.Characteristic6ViewModels = characteristic6ViewModels;
                    activeBatchViewModel.Characteristic7ViewModels = characteristic7ViewModels;
                    activeBatchViewModel.Characteristic8ViewModels = characteristic8ViewModels;
                    activeBatchViewModel.Characteristic9ViewModels = characteristic9ViewModels;
                    activeBatchViewModel.Characteristic10ViewModels = characteristic10ViewModels;
                    activeBatchViewModel.CustomCollectableDropdown01OptionViewModels = customDropdown01LabelModels;
                    activeBatchViewModel.CustomCollectableDropdown02OptionViewModels = customDropdown02LabelModels;
                    activeBatchViewModel.CustomCollectableDropdown03OptionViewModels = customDropdown03LabelModels;
                    activeBatchViewModel.CustomCollectableDropdown04OptionViewModels = customDropdown04LabelModels;
                    activeBatchViewModel.CustomCollectableDropdown05OptionViewModels = customDropdown05LabelModels;
                    activeBatchViewModel.ModuleViewModels = moduleViewModels;
                    activeBatchViewModel.ProductGroupViewModels = productGroupViewModels;
                    activeBatchViewModel.SearchableCatalogItemViewModels = searchableCatalogItemViewModels;

                    // Checked before the two flags because both flags depend on it.
                    var imagesNotUploaded = HasImagesPendingUpload(id);
                    // Both flags need ServerCompletedAt to be set and no changes since the last
                    // upload; pending images then choose between them. For example, a completed,
                    // unchanged batch with pending images sets only this flag; without pending
                    // images it sets only the next one. An incomplete or changed batch sets
                    // neither.
                    activeBatchViewModel.ShowTickAndImagesNotUploaded = (activeBatchViewModel.ServerCompletedAt.HasValue && !activeBatchViewModel.WasChangedSinceLastUpload && imagesNotUploaded);
                    activeBatchViewModel.ShowSyncedBatchTick = (activeBatchViewModel.ServerCompletedAt.HasValue && !activeBatchViewModel.WasChangedSinceLastUpload && !imagesNotUploaded);

                    // Runs after the category and characteristic lists are assigned, so the view
                    // model it receives already holds them.
                    activeBatchViewModel.FilteringCategoriesL3 = RecalculateFilteringCategoriesL3(taskViewModels, activeBatchViewModel);
                    
                    // Called last, once every lookup list is in place, with the tasks and the
                    // distinct facing combinations.
                    activeBatchViewModel.ResolveDependenciesAndSetAllTasks(taskViewModels, visitedFacingTypeLocationAndImageCollection);

                    return activeBatchViewModel;

                }
                catch (Exception e)
                {
                    // Prints the exception and rethrows it with `throw;`, which keeps the original
                    // stack trace. Callers see the failure instead of a null result.
                    Console.WriteLine(e);
                    throw;
                }

            }, true, nameof(GetActiveBatchViewModelOrDefaultAsync), 30, cancellationToken);
        }
    }
}
