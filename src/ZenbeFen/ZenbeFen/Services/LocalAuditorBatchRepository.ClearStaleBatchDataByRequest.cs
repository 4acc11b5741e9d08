/*
 * Removes one auditor batch and every locally stored row linked to it from a SQLite database, but
 * only once the batch qualifies as stale. The method first loads the batch by its id, then runs
 * guard checks that throw before anything is deleted. Only after all checks pass does it issue one
 * filtered delete per table. Each delete is awaited in turn on the caller's connection.
 */
using Cenovka.Model;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZenbeFen.Services
{
    public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
    {
        public async Task<Dictionary<string, string>> ClearStaleBatchData(SQLiteAsyncConnection conn, ClearStaleBatchDataRequest request)
        {
            // The entity keys are compared as strings, so the request id is converted once and
            // reused by the lookup and by every delete filter below.
            var batchId = request.id.ToString();

            // A missing batch gives null here rather than throwing, which the next check turns
            // into an explicit error.
            var batch = await conn.Table<CollectableAuditorBatchEntity>().Where(a => a.Id == batchId).FirstOrDefaultAsync();

            if (batch == null)
                throw new InvalidOperationException($"ClearStaleBatchData - Batch '{request.id}' cannot be found");

            // A batch with local edits not yet uploaded is refused, so clearing it cannot discard
            // data the server has never received.
            if (batch.WasChangedSinceLastUpload)
                throw new InvalidOperationException($"ClearStaleBatchData - Batch '{request.id}' WasChangedSinceLastUpload=true ");


            // A batch the server has not closed is never treated as stale, however old it is.
            if (batch.ServerClosedAt == null)
                throw new InvalidOperationException($"ClearStaleBatchData - Batch '{request.id}' - ServerClosedAt == null ");

            // Equal times pass, so a batch closed at exactly the threshold counts as stale. For
            // example, closed at 10:00 with a 10:00 threshold proceeds, while closed at 10:01
            // throws.
            if (batch.ServerClosedAt > request.earliestClosingTimeWhenDataIsConsideredStale)
                throw new InvalidOperationException($"ClearStaleBatchData - Batch '{request.id}' - data not stale: ServerClosedAt {batch.ServerClosedAt} / earliestClosingTimeWhenDataIsConsideredStale : {request.earliestClosingTimeWhenDataIsConsideredStale} ");

            var deletedRows = new Dictionary<string, string>();

            // The parent batch row goes first; the later deletes filter only on the id string, so
            // they do not depend on the parent row still existing.
            await conn.Table<CollectableAuditorBatchEntity>().Where(a => a.Id == batchId).DeleteAsync();

            // Tasks, facings and user associations link through an AuditorBatchId column, while
            // the lookup tables below use BatchId.
            await conn.Table<CollectableTaskEntity>().Where(a => a.AuditorBatchId == batchId).DeleteAsync();

            await conn.Table<CollectableTaskFacingEntity>().Where(a => a.AuditorBatchId==batchId).DeleteAsync();

            // Each of these deletes matches only rows of this batch. A table with no matching rows
            // is left unchanged.
            await conn.Table<ProjectUnitEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<PromoTypeEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<FacingTypeEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<FacingLocationEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<AreaNameEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<AreaIndexEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<QualityCodeEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<PackageTypeEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<CountryEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<CategoryL3Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<CategoryL2Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<CategoryL1Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<UserBatchAssociationEntity>().Where(a => a.AuditorBatchId == batchId).DeleteAsync();

            await conn.Table<SearchableCatalogItemEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic1Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic2Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic3Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic4Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic5Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic6Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic7Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic8Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic9Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<Characteristic10Entity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<ModuleEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<ProductGroupEntity>().Where(a => a.BatchId == batchId).DeleteAsync();

            await conn.Table<CustomCollectableDropdownOptionEntity>().Where(a => a.BatchId == batchId).DeleteAsync();
  
            return deletedRows;
        }

    }
}
