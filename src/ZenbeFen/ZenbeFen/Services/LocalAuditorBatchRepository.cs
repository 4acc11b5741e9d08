using AutoMapper;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Model;
using dalvetec.shared.xapps;
using dalvetec.shared.xapps.Popups;
using Newtonsoft.Json;
using SQLite;

namespace ZenbeFen.Services;

public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
{
    /// <summary>
    /// Number of days after which local data counts as stale.
    /// </summary>
    public const int DaysUntilDataIsConsideredStale = 180;
    private bool _disposed;
    private readonly SemaphoreSlim dbMutex = new(1, 1);
    private string? _lastLockOwnerLabel = null;
    private readonly SQLiteAsyncConnection _sqliteConnection = null!;
    private bool _isInitialized = false;
    private readonly IActiveUserInfo _activeUserInfo;
    private readonly ITranslatorService _translatorService;
    private readonly IScreenLockService _screenLockService;
    private readonly ILocalMediaStorage _localMediaStorage;

    private readonly IMapper _mapper;

    private static readonly NLog.ILogger logger = NLog.LogManager.GetCurrentClassLogger();

    public LocalAuditorBatchRepository(
        ICenovkaBatchesSqlLiteConnectionProvider cenovkaBatchesSqlLiteConnectionProvider,
        IActiveUserInfo activeUserInfo,
        IMapper mapper,
        ITranslatorService translatorService,
        IScreenLockService screenLockService,
        ILocalMediaStorage localMediaStorage)
    {
        _activeUserInfo = activeUserInfo;
        _mapper = mapper;
        _translatorService = translatorService;
        _screenLockService = screenLockService;
        _sqliteConnection = cenovkaBatchesSqlLiteConnectionProvider.GetSqlLiteConnectionToDb3();
        _localMediaStorage = localMediaStorage;
    }

    protected virtual void Dispose(bool disposing)
    {
        // Set before the mutex is disposed, so later calls fail with ObjectDisposedException
        // instead of touching a disposed semaphore.
        _disposed = true;

        if (disposing)
        {
            dbMutex.Dispose();
        }
    }

    /// <summary>
    /// Runs one database operation at a time against the shared connection. The order is: reject if
    /// disposed, wait for the mutex, record the caller, optionally initialize, run the delegate,
    /// then release.
    /// </summary>
    protected virtual async Task<T> ExecuteInternalAsync<T>(
        Func<SQLiteAsyncConnection, CancellationToken, Task<T>> execute,
        bool ensureInitialized,
        string caller,
        int timeoutInSec,
        CancellationToken cancellationToken = default)
    {
        // Checked before waiting, so a call that is already queued when Dispose runs is not
        // rejected here.
        if (_disposed)
        {
            throw new ObjectDisposedException(
                $"{nameof(LocalAuditorBatchRepository)} is already disposed. Current Lock owner: '{_lastLockOwnerLabel}', Failed attempt by: {caller}");
        }

        // The wait uses only the timeout, not the cancellation token, so a caller cannot cancel
        // while queued; after the timeout a TimeoutException names the current lock owner and the
        // failed caller.
        if (!await dbMutex.WaitAsync(TimeSpan.FromSeconds(timeoutInSec)))
        {
            throw new TimeoutException(
                $"Timeout while waiting for {nameof(dbMutex)}. Current Lock owner: '{_lastLockOwnerLabel}', Failed attempt by: {caller}, Timeout: {timeoutInSec} sec.");
        }

        try
        {
            // Recorded after the lock is taken so that timeout and dispose messages can report who
            // currently holds or last held the mutex.
            _lastLockOwnerLabel = caller;

            if (ensureInitialized)
                await EnsureInitialized_InsideDbMutexTask(_sqliteConnection, cancellationToken);

            var result = await execute(_sqliteConnection, cancellationToken);
            return result;
        }
        finally
        {
            // Released in finally so that an exception from initialization or from the delegate
            // never leaves the mutex held, which would make every later call time out.
            dbMutex.Release();
        }
    }

    protected async Task<T> ExecuteAsync<T>(
        Func<SQLiteAsyncConnection, CancellationToken, Task<T>> func,
        bool ensureInitialized = true,
        [System.Runtime.CompilerServices.CallerMemberName] string caller = null!,
        int timeoutInSec = 30,
        CancellationToken cancellationToken = default)
    {
        return await ExecuteInternalAsync(func, ensureInitialized, caller, timeoutInSec, cancellationToken);
    }

    protected async Task ExecuteAsync(
        Func<SQLiteAsyncConnection, CancellationToken, Task> func,
        bool ensureInitialized = true,
        [System.Runtime.CompilerServices.CallerMemberName] string caller = null!,
        int timeoutInSec = 30,
        CancellationToken cancellationToken = default)
    {
        // Adapts a delegate with no result to the generic path by returning a dummy 0, so both
        // overloads share the same locking and initialization.
        await ExecuteInternalAsync<object>(
            async (conn, token) =>
            {
                await func(conn, token);
                return 0;
            },
            ensureInitialized,
            caller,
            timeoutInSec,
            cancellationToken);
    }

    #region IDisposable Support //https://learn.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
        // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
        Dispose(true);
    }

    #endregion IDisposable Support

    protected void VerifyNotDisposed()
    {
        if (_disposed)
            throw new ObjectDisposedException(nameof(LocalAuditorBatchRepository));
    }

    /// <summary>
    /// Removes from the database all dtos that have been removed by the user 
    /// from the set of DTOs that were originally synchronized from the remote server (represented by the argument)
    /// and replaces the DTOs that are present at the server and in the argument
    /// </summary>
    private async Task SyncDtosToEntities<TDropdownCodeEntityBase, TDropdownCodeDto>(
        SQLiteAsyncConnection conn,
        Guid batchId,
        List<TDropdownCodeDto> dtos,
        Func<Guid, TDropdownCodeDto, TDropdownCodeEntityBase> entityFactory
    )
        where TDropdownCodeEntityBase : DropdownCodeEntityBase, new()
        where TDropdownCodeDto : IDropdownCodeBaseDto
    {
        var batchIdString = batchId.ToString();

        // This could be inefficient if it means removing and adding the same items,
        // Yet at the same time it makes very sure that everything is consistent and up to date
        if (dtos != null)
        {
            var existingEntities = await conn.Table<TDropdownCodeEntityBase>()
                .Where(a => a.BatchId == batchIdString).ToListAsync();

            // ServerId is compared to Id.ToString(), so both sides must use the same Guid text
            // format or every row would count as removed.
            var existingEntityIds = existingEntities.Select(a => a.ServerId).ToList();
            var dtoIds = dtos.Select(a => a.Id.ToString()).ToList();

            // List of items that were originally in this batch but the user removed them during the auditing process
            var completelyRemovedItems = existingEntityIds.Except(dtoIds).ToList();

            //Iterate over all existing entities in batch and remove from DB all that user removed
            foreach (var existingEntity in existingEntities)
            {
                if (completelyRemovedItems.Contains(existingEntity.ServerId))
                {
                    await conn.Table<TDropdownCodeEntityBase>().DeleteAsync(a => a.SqliteId == existingEntity.SqliteId);
                }
            }

            // Iterate over all remaining DTOs (Represent remaining Entities in DB)
            // (possibly newly added to those originally synchronized from server) 
            // and upsert them into the db
            foreach (var dto in dtos)
            {
                // The factory is given batchId so that every written row belongs to this batch and
                // is found by the BatchId query on the next sync.
                var detachedEntity = entityFactory.Invoke(batchId, dto);

                // if the dto is not a part of a batch yet, insert it (otherwise it would cause a constraint violation - UNIQUE constraint failed)
                await conn.InsertOrReplaceAsync(detachedEntity);
            }
        }
    }

    /// <summary>
    /// Replaces every row of one lookup table for the batch. All rows for the batch are deleted
    /// first and then the given set is inserted. An empty list therefore leaves the batch with no
    /// values in that table.
    /// </summary>
    private async Task SyncCatalogCharacteristicDtosToEntities<TCharacteristicEntity>(
        SQLiteAsyncConnection conn,
        Guid batchId,
        List<TCharacteristicEntity> distinctOfCharacteristics
    )
        where TCharacteristicEntity : CharachteristicBaseEntity, new()
    {
        var batchIdString = batchId.ToString();

        await conn.Table<TCharacteristicEntity>().DeleteAsync(a => a.BatchId == batchIdString);

        foreach (var d in distinctOfCharacteristics)
        {
            await conn.InsertOrReplaceAsync(d);
        }
    }

    /// <summary>
    /// Same removal and upsert as SyncDtosToEntities, applied to catalogue items, plus a rebuild of
    /// their characteristic, module and product group lookups. A null list leaves everything
    /// untouched.
    /// </summary>
    private async Task SyncCatalogItemDtosToEntities(
        SQLiteAsyncConnection conn,
        Guid batchId,
        List<SearchableCatalogItemDto> dtos,
        Func<Guid, SearchableCatalogItemDto, SearchableCatalogItemEntity> entityFactory
    )
    {
        var batchIdString = batchId.ToString();

        // This could be inefficient if it means removing and adding the same items,
        // Yet at the same time it makes very sure that everything is consistent and up to date
        if (dtos != null)
        {
            var existingEntities = await conn.Table<SearchableCatalogItemEntity>()
                .Where(a => a.BatchId == batchIdString).ToListAsync();

            var existingEntityIds = existingEntities.Select(a => a.ServerId).ToList();
            var dtoIds = dtos.Select(a => a.Id.ToString()).ToList();

            // List of items that were originally in this batch but the user removed them during the auditing process
            var completelyRemovedItems = existingEntityIds.Except(dtoIds).ToList();
            // Each characteristic table is rebuilt from the distinct non-blank values in the
            // incoming items. Distinct only removes repeats if the entity type defines value
            // equality; otherwise InsertOrReplace collapses rows that share a primary key.
            var distinctOfCharacteristics1 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic1))
                .Select(a => Characteristic1Entity.FromDTO(batchId, a.Characteristic1!)).Distinct().ToList();
            // The lookup tables are rebuilt before items are deleted or upserted, and none of this
            // runs inside a transaction. A failure part way through can leave the lookups rebuilt
            // while the items are still stale.
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics1);
            
            var distinctOfCharacteristics2 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic2))
                .Select(a => Characteristic2Entity.FromDTO(batchId, a.Characteristic2!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics2);
            
            var distinctOfCharacteristics3 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic3))
                .Select(a => Characteristic3Entity.FromDTO(batchId, a.Characteristic3!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics3);
            
            var distinctOfCharacteristics4 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic4))
                .Select(a => Characteristic4Entity.FromDTO(batchId, a.Characteristic4!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics4);
            
            var distinctOfCharacteristics5 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic5))
                .Select(a => Characteristic5Entity.FromDTO(batchId, a.Characteristic5!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics5);
            
            var distinctOfCharacteristics6 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic6))
                .Select(a => Characteristic6Entity.FromDTO(batchId, a.Characteristic6!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics6);
            
            var distinctOfCharacteristics7 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic7))
                .Select(a => Characteristic7Entity.FromDTO(batchId, a.Characteristic7!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics7);
            
            var distinctOfCharacteristics8 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic8))
                .Select(a => Characteristic8Entity.FromDTO(batchId, a.Characteristic8!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics8);
            
            var distinctOfCharacteristics9 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic9))
                .Select(a => Characteristic9Entity.FromDTO(batchId, a.Characteristic9!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics9);
            
            var distinctOfCharacteristics10 = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Characteristic10))
                .Select(a => Characteristic10Entity.FromDTO(batchId, a.Characteristic10!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfCharacteristics10);
            
            var distinctOfModules = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.Module))
                .Select(a => ModuleEntity.FromDTO(batchId, a.Module!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfModules);
            
            var distinctOfProductGroup = dtos
                .Where(a => !string.IsNullOrWhiteSpace(a.ProductGroup))
                .Select(a => ProductGroupEntity.FromDTO(batchId, a.ProductGroup!)).Distinct().ToList();
            await SyncCatalogCharacteristicDtosToEntities(conn, batchId, distinctOfProductGroup);
            
            //Iterate over all existing entities in batch and remove from DB all that user removed
            foreach (var existingEntity in existingEntities)
            {
                if (completelyRemovedItems.Contains(existingEntity.ServerId))
                {
                    await conn.Table<SearchableCatalogItemEntity>().DeleteAsync(a => a.SqliteId == existingEntity.SqliteId);
                }
            }

            // Iterate over all remaining DTOs (Represent remaining Entities in DB)
            // (possibly newly added to those originally synchronized from server) 
            // and upsert them into the db
            foreach (var dto in dtos)
            {
                var detachedEntity = entityFactory.Invoke(batchId, dto);

                // if the dto is not a part of a batch yet, insert it (otherwise it would cause a constraint violation - UNIQUE constraint failed)
                await conn.InsertOrReplaceAsync(detachedEntity);
            }
        }
    }

    public async Task<CollectableAuditorBatchBasicInfoDto?> GetCollectableAuditorBatchBasicInfoDtoOrDefaultAsync(
        Guid id,
        CancellationToken cancellationToken = default)
        => await GetCollectableAuditorBatchBasicInfoDtoOrDefaultAsync(id.ToString(), cancellationToken);

    /// <summary>
    /// Returns null when no batch with this id exists.
    /// </summary>
    public async Task<CollectableAuditorBatchBasicInfoDto?> GetCollectableAuditorBatchBasicInfoDtoOrDefaultAsync(
        string id,
        CancellationToken cancellationToken = default)
    {
        var result = await ExecuteAsync(
            async (conn, ct) =>
            {
                // FindAsync looks up by primary key, so the id must be in the same string form
                // that was used when the batch was stored.
                var entity = await conn.FindAsync<CollectableAuditorBatchEntity>(id);

                if (entity == null)
                    return null;

                return _mapper.Map<CollectableAuditorBatchBasicInfoDto>(entity);
            },
            ensureInitialized: true,
            caller: nameof(GetCollectableAuditorBatchBasicInfoDtoOrDefaultAsync),
            timeoutInSec: 30,
            cancellationToken: cancellationToken);

        return result;
    }

    /// <summary>
    /// Everything in the transaction commits or rolls back together, so the batch is never marked
    /// as uploaded while it still holds the old task set.
    /// </summary>
    public async Task ReplaceTasksAndMarkAsJustUploadedInATransactionAsync(
        Guid batchId,
        List<CollectableTaskDto> tasksChangesAfter,
        CancellationToken cancellationToken)
    {
        var batchIdString = batchId.ToString();

        await ExecuteAsync(
            async (conn, ct) =>
            {
                await conn.RunInTransactionAsync(tran =>
                {
                    // The list holds only the tasks changed after the latest local timestamp, so
                    // each of them replaces its own row and the other tasks of the batch stay.
                    foreach (var dto in tasksChangesAfter)
                    {
                        var entity = CollectableTaskEntity.FromDTO(dto);
                        tran.InsertOrReplace(entity);
                    }

                    var batchEntity = tran.Find<CollectableAuditorBatchEntity>(batchIdString);
                    // A missing batch row is skipped silently, and the tasks are still replaced.
                    if (batchEntity != null)
                    {
                        batchEntity.WasChangedSinceLastUpload = false;
                        tran.Update(batchEntity);
                    }
                });
            },
            ensureInitialized: true,
            caller: nameof(ReplaceTasksAndMarkAsJustUploadedInATransactionAsync),
            timeoutInSec: 30,
            cancellationToken: cancellationToken);
    }
}
