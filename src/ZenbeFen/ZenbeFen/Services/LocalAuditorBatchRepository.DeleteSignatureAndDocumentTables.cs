/*
 * Clears three local SQLite tables and returns a report keyed by entity type name. Each table is
 * handled separately, so a failure in one is recorded as text and the others still run.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Cenovka.Model;
using mikonboard.shared.xapps;
using SQLite;

namespace ZenbeFen.Services
{
    public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
    {
        public async Task<Dictionary<string, string>> DeleteTable(SQLiteAsyncConnection conn, CancellationToken ct)
        {
            var deletedRows = new Dictionary<string, string>();

            // This local helper uses conn and deletedRows from the enclosing method; each entry
            // holds either the deleted row count or the failure text.
            async Task del<T>(Expression<Func<T, bool>> predExpr) where T : class, new() {
                var typeName = typeof(T).Name;
                try {
                    var cntDeleted = await conn.Table<T>().Where(predExpr).DeleteAsync();
                    deletedRows.Add(typeName, $"Deleted: {cntDeleted} row(s)");
                }
                catch (Exception exc) {
                    deletedRows.Add(typeName, "Failed: " + exc.GetFullMessage(" :>: "));
                }
            };

            // Rows with an empty id are kept; the deletion order is batches, then documents, then
            // signatures.
            await del<CollectedAuditorBatchEntity>(x => x.id != Guid.Empty);
            await del<CollectedDocumentToSignEntity>(x => x.id != Guid.Empty);
            await del<CollectedSignatureEntity>(x => x.id != Guid.Empty);
            return deletedRows; 
        }
    }
}
