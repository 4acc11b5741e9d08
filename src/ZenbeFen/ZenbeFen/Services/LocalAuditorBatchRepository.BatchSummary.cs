/*
 * Builds a diagnostic summary of one locally stored auditor batch as string key/value pairs. It
 * first reads the batch row and records its upload and server timestamps plus a derived
 * obsolescence flag. It then appends row counts for the batch table and each related table, keyed
 * by entity type name. All queries share one connection and run one after another. It returns null
 * when no batch row matches the id.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.Model;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenbeFen.Services
{
	public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
	{
		public async Task<Dictionary<string, string>> GetSummaryAsync(Id id, DateTimeOffset earliestClosingTimeWhenDataIsConsideredStale)
		{
			var conn = MakeAsyncConnection();
			var summaryData = new Dictionary<string, string>();
			var batchId = id.ToString();

			// Uses the type name as the key, so Dictionary.Add throws if the same entity type is
			// counted twice or its name collides with one of the fixed keys added above.
			async Task AddCountAsync<T>(Expression<Func<T, bool>> predicate) where T : new()
			{
				var count = await conn.Table<T>().Where(predicate).CountAsync();
				summaryData.Add(typeof(T).Name, count.ToString());
			}

			var auditorBatch = await conn.Table<CollectableAuditorBatchEntity>().Where(a => a.Id == batchId).FirstOrDefaultAsync();
			if (auditorBatch != null)
			{
				summaryData.Add("WasChangedSinceLastUpload", auditorBatch.WasChangedSinceLastUpload.ToString());
				// Missing timestamps are stored as null values under their keys rather than being
				// left out.
				summaryData.Add("CF_CompletedAt", auditorBatch.CF_CompletedAt?.ToString());
				summaryData.Add("ServerClosedAt", auditorBatch.ServerClosedAt?.ToString());
				summaryData.Add("ServerCompletedAt", auditorBatch.ServerCompletedAt?.ToString());
				summaryData.Add("ServerLastGeneratedOrUpdatedAt", auditorBatch.ServerLastGeneratedOrUpdatedAt?.ToString());
				// True only when there are no local changes since the last upload, the server has
				// closed the batch, and it closed before the cutoff. For example, an unchanged
				// batch closed ten days before the cutoff gives True, while a batch with no server
				// closing time gives False.
				summaryData.Add("IsObsolete", (auditorBatch.WasChangedSinceLastUpload == false && auditorBatch.ServerClosedAt != null && auditorBatch.ServerClosedAt < earliestClosingTimeWhenDataIsConsideredStale).ToString());
			}
			else
			{
				return null;
			}

			// This count runs after the existence check above, so it is at least 1.
			await AddCountAsync<CollectableAuditorBatchEntity>(a => a.Id == batchId);
			// The task, facing and user association tables match on AuditorBatchId. The other
			// tables match on BatchId.
			await AddCountAsync<CollectableTaskEntity>(a => a.AuditorBatchId == batchId);
			await AddCountAsync<CollectableTaskFacingEntity>(a => a.AuditorBatchId == batchId);
			await AddCountAsync<ProjectUnitEntity>(a => a.BatchId == batchId);
			await AddCountAsync<PromoTypeEntity>(a => a.BatchId == batchId);
			await AddCountAsync<FacingTypeEntity>(a => a.BatchId == batchId);
			await AddCountAsync<FacingLocationEntity>(a => a.BatchId == batchId);
			await AddCountAsync<AreaNameEntity>(a => a.BatchId == batchId);
			await AddCountAsync<AreaIndexEntity>(a => a.BatchId == batchId);
			await AddCountAsync<QualityCodeEntity>(a => a.BatchId == batchId);
			await AddCountAsync<PackageTypeEntity>(a => a.BatchId == batchId);
			await AddCountAsync<CountryEntity>(a => a.BatchId == batchId);
			await AddCountAsync<CategoryL3Entity>(a => a.BatchId == batchId);
			await AddCountAsync<CategoryL2Entity>(a => a.BatchId == batchId);
			await AddCountAsync<CategoryL1Entity>(a => a.BatchId == batchId);
			await AddCountAsync<UserBatchAssociationEntity>(a => a.AuditorBatchId == batchId);
			await AddCountAsync<SearchableCatalogItemEntity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic1Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic2Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic3Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic4Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic5Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic6Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic7Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic8Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic9Entity>(a => a.BatchId == batchId);
			await AddCountAsync<Characteristic10Entity>(a => a.BatchId == batchId);
			await AddCountAsync<ModuleEntity>(a => a.BatchId == batchId);
			await AddCountAsync<ProductGroupEntity>(a => a.BatchId == batchId);
			return summaryData;
		}
	}
}
