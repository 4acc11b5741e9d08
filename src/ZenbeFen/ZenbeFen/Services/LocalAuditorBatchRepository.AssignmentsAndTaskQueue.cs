/*
 * Keeps an auditor's local working state in a SQLite database reached through one lazily opened
 * async connection. It stores three singleton rows (read/write permissions, the active assignment
 * and the active batch), plus per-task assignment rows, extra-assignment responses, and the queue
 * of collectable tasks with their facing rows. Each database method first awaits the shared lazy
 * connection. Its factory opens the file and runs Init, so callers need no separate setup step.
 * The singleton rows are created by the Get methods when missing, and the matching Update methods
 * throw until that has happened. Task queue methods order tasks by BatchInsertOrderIndex and, when
 * the view model has changes, write the task row and refresh its facing rows.
 */
using AutoMapper;
using Cenovka.Model;
using Cenovka.ViewModels;
using Nito.AsyncEx;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;


namespace ZenbeFen.Services
{
    /// <summary>
    /// It is not thread safe, ensure synchronization before using repository methods on the higher level.
    /// </summary>
    public partial class LocalAuditorBatchRepository : ILocalAuditorBatchRepository, IDisposable
    {

        /// <summary>
        /// Shared by all instances; used for the warning in GetActiveAssignmentId and for the
        /// detailed debug lines in the lookup methods.
        /// </summary>
        static NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger( );

        /// <summary>
        /// Supplies the username written to CF_LastUpdatedBy and to log records of tasks, and the
        /// user and session shown in debug lines. Dispose sets it to null.
        /// </summary>
        private ActiveUserInfo _activeUserInfo;
        /// <summary>
        /// Injected mapper, held until Dispose releases it.
        /// </summary>
        private IMapper _modelMapper;
        /// <summary>
        /// Compile-time switch; while it is false, the "AAA" debug lines in TryGetTaskAndIndex,
        /// TryFindTaskEntityByTaskDefinitionId and GetMinimumBatchRankByOrderIndex are never
        /// written.
        /// </summary>
        const bool LOG_TIMING_DETAILED = false;

        public LocalAuditorBatchRepository(ActiveUserInfo activeUserInfo, IMapper modelMapper)
        {
            // Only stores dependencies; the database file is not opened until some method first
            // awaits AsyncConnection.
            _activeUserInfo = activeUserInfo;
            _modelMapper = modelMapper;
        }

        /// <summary>
        /// Backing field for AsyncConnection; it stays null until the property is first read.
        /// </summary>
        AsyncLazy<SQLiteAsyncConnection> _asyncConnection;

        /// <summary>
        /// The AsyncLazy is created on first access and runs its factory at most once. Every later
        /// await gets the same connection, so Init runs once per repository instance. The class
        /// note about outside synchronization applies to this first access as well.
        /// </summary>
        AsyncLazy<SQLiteAsyncConnection> AsyncConnection
            => _asyncConnection ??= new AsyncLazy<SQLiteAsyncConnection>(async () =>
                {
                    // Opens the database at DatabaseFilePath with the open flags from Constants.
                    SQLiteAsyncConnection conn = new SQLiteAsyncConnection(DatabaseFilePath, Constants.Flags);
                    // The tables are created before the connection is handed to any caller, so no
                    // method queries a database that lacks the six tables Init creates.
                    await Init(conn);
                    return conn;
                });

        /// <summary>
        /// Pairs the shared connection with an action that does nothing. Each method still calls
        /// that action in its finally block, so every operation has one place that runs after it,
        /// whether it succeeds or throws.
        /// </summary>
        async Task<(SQLiteAsyncConnection conn, Action cleanUpAction)> GetConnectionAsync( ) => (await AsyncConnection, ( ) => { });

        public async Task<ReadWriteInfo> GetReadWriteInfo( )
        {
            var (conn, _) = await GetConnectionAsync( );

            // CreateTableAsync only creates the table when it is absent; Init has normally created
            // it already.
            await conn.CreateTableAsync<ReadWriteInfoEntity>( );
            // The table is treated as holding one row, the one whose Id is
            // ReadWriteInfoEntity.ReadWriteInfoId.
            var infos = await conn.Table<ReadWriteInfoEntity>( ).Where(i => i.Id == ReadWriteInfoEntity.ReadWriteInfoId).ToListAsync( );

            // First call on a fresh database: a row with both flags false is stored, which is what
            // later lets UpdateReadWriteInfo succeed, and a newly constructed ReadWriteInfo is
            // returned.
            if (infos.Count == 0)
            {
                var readWriteInfoEntity = new ReadWriteInfoEntity
                {
                    Id = ReadWriteInfoEntity.ReadWriteInfoId,
                    CanRead = false,
                    CanWrite = false
                };

                await conn.InsertAsync(readWriteInfoEntity);

                return new ReadWriteInfo( );
            }
            else
            {
                // Both flags come from the single stored row.
                return new ReadWriteInfo
                {
                    CanRead = infos.First( ).CanRead,
                    CanWrite = infos.First( ).CanWrite
                };
            }
        }

        public async Task UpdateReadWriteInfo(ReadWriteInfo readWriteInfo)
        {
            var (conn, _) = await GetConnectionAsync( );

            // Requires the singleton row that GetReadWriteInfo inserts. Call that method first, or
            // this one throws InvalidOperationException.
            if (await conn.Table<ReadWriteInfoEntity>( ).Where(i => i.Id == ReadWriteInfoEntity.ReadWriteInfoId).CountAsync( ) == 1)
            {
                var readWriteInfoEntity = new ReadWriteInfoEntity
                {
                    Id = ReadWriteInfoEntity.ReadWriteInfoId,
                    CanRead = readWriteInfo.CanRead,
                    CanWrite = readWriteInfo.CanWrite
                };

                // A new entity with the fixed Id is written over the stored row, so both flags are
                // taken from the argument.
                await conn.UpdateAsync(readWriteInfoEntity);
            }
            else
                throw new InvalidOperationException($"ReadWriteInfo record must already exists in database for it to be updated");
        }

        public async Task UpdateActiveAssignmentEntity(ActiveAssignmentViewModel activeAssignmentViewModel)
        {
            var (conn, _) = await GetConnectionAsync( );

            // Requires the row that GetActiveAssignmentViewModel inserts on its first call;
            // without it this throws InvalidOperationException.
            if (await conn.Table<ActiveAssignmentEntity>( ).Where(i => i.Id == ActiveAssignmentEntity.ActiveAssignmentId).CountAsync( ) == 1)
            {
                // Only LastSessionActionAt is changed; the stored row is read so that
                // ActiveBatchAssignmentId keeps its stored value.
                var assignmentEntity = await conn.Table<ActiveAssignmentEntity>( ).Where(i => i.Id == ActiveAssignmentEntity.ActiveAssignmentId).FirstAsync( );
                assignmentEntity.LastSessionActionAt = activeAssignmentViewModel.LastSessionActionAt;

                // The row read above is written back, so it differs from the stored row only in
                // its timestamp.
                await conn.UpdateAsync(assignmentEntity);
            }
            else
                throw new InvalidOperationException($"Record must already exists in database for it to be updated");
        }

        public async Task<string> GetActiveAssignmentId()
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {

                if (conn == null)
                    return null;

                try
                {
                    // Any failure in this block, including the more-than-one-row case thrown
                    // below, is caught, logged as a warning and turned into a null result rather
                    // than passed to the caller.
                    var infos = await conn.Table<ActiveAssignmentEntity>().Where(i => i.Id == ActiveAssignmentEntity.ActiveAssignmentId).ToListAsync();

                    // Exactly one row gives its ActiveBatchAssignmentId, which may itself be null;
                    // zero rows falls through to the null return.
                    if (infos.Count == 1)
                        return infos[0].ActiveBatchAssignmentId;
                    else if (infos.Count > 1)
                        throw new InvalidOperationException($"More records of {nameof(ActiveAssignmentEntity)} count: {infos.Count}");
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, $"Ignoring exception in {nameof(GetActiveAssignmentId)}");
                }

                // Reached for zero rows and for every caught exception.
                return null;
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task<ActiveAssignmentViewModel> GetActiveAssignmentViewModel()
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                // Creates the table only if it is absent, so this method also works as the first
                // access to it.
                await conn.CreateTableAsync<ActiveAssignmentEntity>();
                var infos = await conn.Table<ActiveAssignmentEntity>().Where(i => i.Id == ActiveAssignmentEntity.ActiveAssignmentId).ToListAsync();

                // Missing row: one is stored with no assignment id and the timestamp of a freshly
                // constructed view model. That same view model is returned, so the stored time and
                // the returned time match.
                if (infos.Count == 0)
                {
                    var setsNewActiveBatchViewModel = new ActiveAssignmentViewModel();

                    var activeAssignmentEntity = new ActiveAssignmentEntity
                    {
                        Id = ActiveAssignmentEntity.ActiveAssignmentId,
                        ActiveBatchAssignmentId = null,
                        LastSessionActionAt = setsNewActiveBatchViewModel.LastSessionActionAt,
                    };

                    await conn.InsertAsync(activeAssignmentEntity);

                    return setsNewActiveBatchViewModel;
                }
                else
                {
                    // Only LastSessionActionAt is carried into the view model.
                    // ActiveBatchAssignmentId is not copied here; GetActiveAssignmentId returns
                    // it.
                    var activeAssignmentEntity = infos.First();

                    var activeAssignmentViewModel = new ActiveAssignmentViewModel();

                    // A null column leaves the constructor default of the view model in place.
                    if (activeAssignmentEntity.LastSessionActionAt != null)
                        activeAssignmentViewModel.LastSessionActionAt = activeAssignmentEntity.LastSessionActionAt.Value;

                    return activeAssignmentViewModel;
                }
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task<ActiveBatchViewModel> GetActiveBatchViewModel()
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await conn.CreateTableAsync<ActiveBatchEntity>();
                var infos = await conn.Table<ActiveBatchEntity>().Where(i => i.Id == ActiveBatchEntity.ActiveBatchViewModelId).ToListAsync();

                // Missing row: it is seeded from the defaults of a fresh ActiveBatchViewModel, and
                // that view model is returned, so the stored row and the result agree.
                if (infos.Count == 0)
                {
                    var setsNewActiveBatchViewModel = new ActiveBatchViewModel();

                    var activeBatchEntity = new ActiveBatchEntity
                    {
                        Id = ActiveBatchEntity.ActiveBatchViewModelId,
                        IsBrandRepresentativeChangesAllowed = setsNewActiveBatchViewModel.IsBrandRepresentativeChangesAllowed,
                        IsTaskRepresentativeChangesAllowed = setsNewActiveBatchViewModel.IsTaskRepresentativeChangesAllowed,
                        IsBatchRepresentativeChangesAllowed = setsNewActiveBatchViewModel.IsBatchRepresentativeChangesAllowed,
                        LastSessionActionAt = setsNewActiveBatchViewModel.LastSessionActionAt,
                        LastCheckedForTasksForUploadAt = setsNewActiveBatchViewModel.LastCheckedForTasksForUploadAt
                    };

                    await conn.InsertAsync(activeBatchEntity);

                    return setsNewActiveBatchViewModel;
                }
                else
                {
                    var activeBatchEntity = infos.First();

                    var activeBatchViewModel = new ActiveBatchViewModel();

                    // Each nullable column overrides the view-model default only when it holds a
                    // value. For example, a row with only LastSessionActionAt set returns defaults
                    // for the three flags and for LastCheckedForTasksForUploadAt.
                    if (activeBatchEntity.IsBrandRepresentativeChangesAllowed != null)
                        activeBatchViewModel.IsBrandRepresentativeChangesAllowed = activeBatchEntity.IsBrandRepresentativeChangesAllowed.Value;

                    if (activeBatchEntity.IsTaskRepresentativeChangesAllowed != null)
                        activeBatchViewModel.IsTaskRepresentativeChangesAllowed = activeBatchEntity.IsTaskRepresentativeChangesAllowed.Value;

                    if (activeBatchEntity.IsBatchRepresentativeChangesAllowed != null)
                        activeBatchViewModel.IsBatchRepresentativeChangesAllowed = activeBatchEntity.IsBatchRepresentativeChangesAllowed.Value;

                    if (activeBatchEntity.LastSessionActionAt != null)
                        activeBatchViewModel.LastSessionActionAt = activeBatchEntity.LastSessionActionAt.Value;

                    if (activeBatchEntity.LastCheckedForTasksForUploadAt != null)
                        activeBatchViewModel.LastCheckedForTasksForUploadAt = activeBatchEntity.LastCheckedForTasksForUploadAt.Value;

                    return activeBatchViewModel;
                }
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task UpdateActiveBatchEntity(ActiveBatchViewModel activeBatchViewModel)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {

                // Requires the singleton row that GetActiveBatchViewModel inserts. A new entity is
                // built rather than read, because every column is taken from the argument.
                if (await conn.Table<ActiveBatchEntity>().Where(i => i.Id == ActiveBatchEntity.ActiveBatchViewModelId).CountAsync() == 1)
                {
                    var activeBatchEntity = new ActiveBatchEntity
                    {
                        Id = ActiveBatchEntity.ActiveBatchViewModelId,
                        IsBrandRepresentativeChangesAllowed = activeBatchViewModel.IsBrandRepresentativeChangesAllowed,
                        IsTaskRepresentativeChangesAllowed = activeBatchViewModel.IsTaskRepresentativeChangesAllowed,
                        IsBatchRepresentativeChangesAllowed = activeBatchViewModel.IsBatchRepresentativeChangesAllowed,
                        LastSessionActionAt = activeBatchViewModel.LastSessionActionAt,
                        LastCheckedForTasksForUploadAt = activeBatchViewModel.LastCheckedForTasksForUploadAt
                    };

                    // Overwrites all five value columns of the stored singleton row.
                    await conn.UpdateAsync(activeBatchEntity);
                }
                else
                    throw new InvalidOperationException($"Record must already exists in database for it to be updated");
            }
            finally
            {
                cleanUpAction();
            }
        }

        /// <summary>
        /// Creates the six tables listed. It runs once per instance from the AsyncConnection
        /// factory, before any caller receives the connection.
        /// </summary>
        async Task Init(SQLiteAsyncConnection conn)
        {
            await conn.CreateTableAsync<LogRecordEntity>();
            await conn.CreateTableAsync<ActiveBatchEntity>();
            await conn.CreateTableAsync<ActiveAssignmentEntity>();
            await conn.CreateTableAsync<ReadWriteInfoEntity>();
            await conn.CreateTableAsync<TaskAssignmentEntity>();
            await conn.CreateTableAsync<ExtraTaskAssignmentResponseEntity>();
        }

        public async Task UpsertAssignmentResponseOnTaskAssign(string taskDefinitionId, bool wasSkipped)
        {
            // The response time is taken when the method is entered, before the connection is
            // awaited.
            var entity = new ExtraTaskAssignmentResponseEntity
            {
                TaskDefinitionId = taskDefinitionId,
                WasSkipped = wasSkipped,
                ResponseTime = DateTimeOffset.Now
            };

            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await conn.CreateTableAsync<ExtraTaskAssignmentResponseEntity>();

                // A stored row with the same primary key is replaced instead of causing a
                // conflict.
                await conn.InsertOrReplaceAsync(entity);
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task<ExtraTaskAssignmentResponseInfo> GetAssignmentResponseOnTaskAssignViewModel(string taskDefinitionId)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await conn.CreateTableAsync<ExtraTaskAssignmentResponseEntity>();

                // Returns null when no response is stored for this task definition; when several
                // rows match, the first row the query yields is used.
                var entity = await conn.Table<ExtraTaskAssignmentResponseEntity>()
                                                             .Where(b => b.TaskDefinitionId == taskDefinitionId).FirstOrDefaultAsync();

                return entity == null ? null : new ExtraTaskAssignmentResponseInfo
                {
                    TaskId = entity.TaskDefinitionId,
                    WasSkipped = entity.WasSkipped,
                    ResponseTime = entity.ResponseTime
                };
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task<TaskAssignmentInfo> GetAssignmentViewModel(string id)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await conn.CreateTableAsync<TaskAssignmentEntity>();

                var entities = await conn.Table<TaskAssignmentEntity>()
                                                             .Where(b => b.Id == id).ToListAsync();

                // Null when no row has this Id; otherwise the first match is copied field by
                // field.
                return entities.Count == 0 ? null : new TaskAssignmentInfo
                {
                    Id = entities[0].Id,
                    ActiveBatchViewModelId = entities[0].ActiveBatchViewModelId,
                    CF_AssignDateTimeDetected = entities[0].CF_AssignDateTimeDetected,
                    ActualTransportationDetectedTime = entities[0].ActualTransportationDetectedTime,
                    ExpectedTransportationDetectedTime = entities[0].ExpectedTransportationDetectedTime,
                    ExpectedTransportationDetectionNotificationTime = entities[0].ExpectedTransportationDetectionNotificationTime
                };
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task UpdateTaskAssignmentEntity(TaskAssignmentInfo taskAssignmentInfo)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {

                // Only an existing row is updated; a missing row throws InvalidOperationException
                // instead of being inserted.
                if (await conn.Table<TaskAssignmentEntity>().Where(i => i.Id == taskAssignmentInfo.Id).CountAsync() == 1)
                {
                    var taskAssignmentEntity = new TaskAssignmentEntity
                    {
                        Id = taskAssignmentInfo.Id,
                        CF_AssignDateTimeDetected = taskAssignmentInfo.CF_AssignDateTimeDetected,
                        ActiveBatchViewModelId = taskAssignmentInfo.ActiveBatchViewModelId,
                        ActualTransportationDetectedTime = taskAssignmentInfo.ActualTransportationDetectedTime,
                        ExpectedTransportationDetectedTime = taskAssignmentInfo.ExpectedTransportationDetectedTime,
                        ExpectedTransportationDetectionNotificationTime = taskAssignmentInfo.ExpectedTransportationDetectionNotificationTime
                    };

                    // Every column comes from the new entity, so a null in the argument clears the
                    // stored value.
                    await conn.UpdateAsync(taskAssignmentEntity);
                }
                else
                    throw new InvalidOperationException($"Record must already exists in database for it to be updated");
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task AddTaskToActiveBatchInQueue(TaskViewModel taskViewModel)
        {
            // Public entry point; the entity returned by the inner method is discarded.
            await AddTaskToActiveBatchInQueueAsync(taskViewModel);
        }

        async Task<CollectableTaskEntity> AddTaskToActiveBatchInQueueAsync(TaskViewModel taskViewModel)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                // Each call stamps a fresh tracking Guid on the view model.
                taskViewModel._mdbgTrackId = Guid.NewGuid().ToString();

                await EnsureInitializedAsync( );

                // Null means the view model has no stored row yet, which is allowed only for a
                // task created by this app.
                CollectableTaskEntity taskEntity = taskViewModel.GetOriginalEntity();

                if (taskEntity == null)
                {
                    // A new local task needs an Id prefixed "lgid:", CF_IsCreatedByAuditorApp true
                    // and a non-blank CF_CreatedByAuditorAppTaskGuid. Any other combination throws
                    // InvalidOperationException before anything is written.
                    if (!taskViewModel.Id.StartsWith("lgid:"))
                        throw new InvalidOperationException($"There is no {ModelConsts.CollectableTaskTypename} ith id {taskViewModel.Id} ");

                    if (
                        taskViewModel.CF_IsCreatedByAuditorApp == null ||
                        taskViewModel.CF_IsCreatedByAuditorApp.Value == false
                        )
                        throw new InvalidOperationException($"ViewModel represents a new task but CF_IsCreatedByAuditorApp='{taskViewModel.CF_IsCreatedByAuditorApp}'");


                    if (string.IsNullOrWhiteSpace(taskViewModel.CF_CreatedByAuditorAppTaskGuid))
                        throw new InvalidOperationException($"ViewModel represents a new task but CF_CreatedByAuditorAppTaskGuid='{taskViewModel.CF_CreatedByAuditorAppTaskGuid}'");

                    // ActiveBatchViewModel must be set here, because its Id is read directly.
                    // int.MaxValue places the task after every other row whenever queries sort by
                    // BatchInsertOrderIndex ascending.
                    taskEntity = new CollectableTaskEntity()
                    {
                        Id = taskViewModel .Id,
                        CF_CreatedByAuditorAppTaskGuid = taskViewModel.CF_CreatedByAuditorAppTaskGuid,
                        CF_IsCreatedByAuditorApp = taskViewModel.CF_IsCreatedByAuditorApp,
                        AuditorBatchId = taskViewModel.ActiveBatchViewModel.Id,
                        CF_CreatedBy = taskViewModel.CF_CreatedBy,
                        CF_CreatedAt = taskViewModel.CF_CreatedAt,
                        CF_LastUpdatedAt = DateTimeOffset.Now,
                        CF_LastUpdatedBy = _activeUserInfo.ActiveUsername,
                        BatchInsertOrderIndex = int.MaxValue
                    };

                    // A new task starts with one log record naming the active user; the
                    // replacement record below is appended to the same list.
                    taskEntity.CF_LogArray = new LogArray2
                    {
                        LogRecords = new List<LogRecord>
                        {
                            new LogRecord {
                                CF_ActorUserName = _activeUserInfo.ActiveUsername,
                                CF_EventDateTime = DateTimeOffset.Now,
                                CF_Message = $"Created task TaskId={taskViewModel.Id} ({typeof(TaskViewModel).FullName}) by local app",
                            }
                        }
                    };

                    // Only the creation fields are inserted at this point; the rest of the view
                    // model is copied in below when the change check passes.
                    await conn.InsertAsync(taskEntity);
                }
                else
                    taskViewModel.UpdateLastChangedTime(DateTimeOffset.Now);


                // making sure we do not overwrite some changes to taskViewModel using outdated data from entity
                // is because this is a parallel operation changes can happen between readActiveBatch - this could happen when another 
                // tables like here active_batch are changed
                if (CheckIfViewModelUpdated_WithConnectionMutex(taskViewModel, taskEntity))
                {
                    // Copies the view-model state into the entity and appends a replacement log
                    // record; InsertOrReplaceAsync then writes the whole entity.
                    UpdateEntityFromViewModel(taskViewModel, taskEntity);

#pragma warning disable CS0618
                    taskEntity.CF_LogArray.LogRecords.Add(new LogRecord
                    {
                        CF_ActorUserName = _activeUserInfo.ActiveUsername,
                        CF_EventDateTime = DateTimeOffset.Now,
                        CF_Message = $"Replacedd task TaskId={taskViewModel.Id} ({typeof(TaskViewModel).FullName}) with task from local app",
                    });
#pragma warning restore CS0618

                    await conn.InsertOrReplaceAsync(taskEntity);

                    // A skipped task keeps no facing rows: the rows for this batch and task
                    // definition are deleted and none are inserted.
                    if (taskViewModel.CF_WasSkipped == true)
                    {
                        // we do not store tasks with CF_WasSkipped=true but we want keep one special - the one we currently work on  
                        var auditorBatchId = taskViewModel.ActiveBatchViewModel?.Id;

                        await conn.Table<CollectableTaskFacingEntity>().DeleteAsync
                        (
                            a => a.AuditorBatchId == auditorBatchId &&
                            a.TaskDefinitionId == taskViewModel.TaskDefinitionId
                        );
                    }
                    else
                        // this is the same for collection, active, skipped and cancelled tasks
                        await UpdateFacingTypes_WithDbMutex(conn, taskViewModel);
                }

                // Runs whether or not the task row was rewritten above.
                TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();

                // Returns the entity as written, or the unchanged stored entity when the change
                // check returned false.
                return taskEntity;
            }
            finally
            {
                cleanUpAction();
            }
        }

        /// <summary>
        /// Finds a stored task for a view model together with its BatchInsertOrderIndex. When the
        /// view model already yields an entity, or its Id starts with "lgid:", nothing is queried
        /// and the index stays -1. A search that finds nothing returns (null, -1).
        /// </summary>
        async Task<(CollectableTaskEntity taskEntity, int taskIndex)> TryGetTaskAndIndex(TaskViewModel taskViewModel)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                taskViewModel._mdbgTrackId = Guid.NewGuid().ToString();

                await EnsureInitializedAsync( );

                CollectableTaskEntity taskEntity = taskViewModel.GetOriginalEntity();
                int taskIndex = -1;

                if (taskEntity == null && !taskViewModel.Id.StartsWith("lgid:"))
                {
                    // it is very important to remember whether activeBatch active, some tasks can be build from additional source of data - there 
                    // we know activeBatch those tasks CANT be in activeBatch but they can have ActiveBatch defined 

                    var batchCapacity = taskViewModel.ActiveBatchViewModel?.Capacity ?? 100;
                    bool activeBatchIsActive = taskViewModel.ActiveBatchViewModel?.TaskDefinitionIds.Any() == true;

                    // Example: a batch with capacity 30 and some task definitions reads 30 rows; a
                    // batch with no task definitions reads 200.
                    var take = activeBatchIsActive 
                                ? batchCapacity
                                : 200; // when activeBatch is not active - take more data to be sure the found task is outside the batch

                    // Only the first take rows in BatchInsertOrderIndex order are read, so a task
                    // outside that window is reported as not found.
                    var entities = await conn.Table<CollectableTaskEntity>().OrderBy(i => i.BatchInsertOrderIndex).Take(take).ToListAsync();

                    taskEntity = entities.FirstOrDefault(t => t.Id == taskViewModel.Id);

                    if (taskEntity != null)
                    {
                        // Example: capacity 2 and stored order TA, TB, TC. The window is TA, TB,
                        // so looking up TB returns (null, -1), while TA returns its stored index.
                        if( activeBatchIsActive && entities.Count == batchCapacity && entities.Last().Id == taskEntity.Id )
                        {
                            // Its tricky! data model on BE can contain more tasks than there are in data model on IE.
                            //
                            // Example: On FE, active batch can contain just tasks TA and TB, it has capacity 2.  
                            // On BE, the database can have activeBatch TA, TB, TC and TD - so having only two task on FE does not mean
                            // it is the whole batch. So, we use just first 2 - and due to this we do not see missing TC and TD.
                            //
                            // So, for cases like above we jus act as the task TA/TD has not been found.

                            taskEntity = null;
                        }
                        else
                        {
                            int indexOfTaskInEntitiesList = entities.IndexOf(taskEntity);

                            if (taskEntity != null && indexOfTaskInEntitiesList >= 0)
                            {
                                // The returned index is the stored BatchInsertOrderIndex, not the
                                // position in the list; a null column gives -1.
                                taskIndex = taskEntity.BatchInsertOrderIndex ?? -1;
                            }
                            else
                                taskEntity = null;

                            if( LOG_TIMING_DETAILED)
                                Logger.Debug($"AAA TryGetTaskAndIndex() - {typeof(LocalAuditorBatchRepository).Name}  " +
                                                $"index " +
                                                $"AT={_activeUserInfo.ActiveUsername}  " +
                                                $"S={_activeUserInfo.ActiveSession}  " +
                                                $"by list.IndexOf (just for info) {taskEntity} ->index={indexOfTaskInEntitiesList} ");
                        }
                    }

                }

                return (taskEntity, taskIndex);
            }
            finally
            {
                cleanUpAction();
            }
        }

        /// <summary>
        /// Searches the whole table in BatchInsertOrderIndex order with no window limit and takes
        /// the first row whose TaskDefinitionId matches. Ids starting with "lgid:" skip the query
        /// and give (null, -1).
        /// </summary>
        async Task<(CollectableTaskEntity taskEntity, int taskIndex)> TryFindTaskEntityByTaskDefinitionId(string taskDefinitionId)
        {
            // A null, empty or whitespace id throws ArgumentException before any database work.
            if (string.IsNullOrWhiteSpace(taskDefinitionId))
                throw new ArgumentException($"'{nameof(taskDefinitionId)}' cannot be null or whitespace.", nameof(taskDefinitionId));

            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await EnsureInitializedAsync( );

                CollectableTaskEntity taskEntity = null;
                int taskIndex = -1;

                if (taskDefinitionId.StartsWith("lgid:") == false)
                {
                    var entities = await conn.Table<CollectableTaskEntity>().OrderBy(i => i.BatchInsertOrderIndex).ToListAsync();
                    taskEntity = entities.FirstOrDefault(t => t.TaskDefinitionId == taskDefinitionId);

                    if (taskEntity != null)
                    {
                        int indexOfTaskInEntitiesList = entities.IndexOf(taskEntity);

                        if (taskEntity != null && indexOfTaskInEntitiesList >= 0)
                        {
                            // As in TryGetTaskAndIndex, the index is the stored
                            // BatchInsertOrderIndex, or -1 when that column is null.
                            taskIndex = taskEntity.BatchInsertOrderIndex ?? -1;
                        }
                        else
                            taskEntity = null;

                        if (LOG_TIMING_DETAILED)
                            Logger.Debug($"AAA TryFindTaskEntityByTaskDefinitionId() - {typeof(LocalAuditorBatchRepository).Name}  " +
                                            $"index " +
                                            $"AT={_activeUserInfo.ActiveUsername}  " +
                                            $"S={_activeUserInfo.ActiveSession}  " +
                                            $"by list.IndexOf (just for info) {taskEntity} ->index={indexOfTaskInEntitiesList} ");

                    }

                }

                return (taskEntity, taskIndex);
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task AddTaskToFrontOfActiveBatchInQueue(TaskViewModel taskViewModel)
        {
            // Follows the flow of AddTaskToActiveBatchInQueueAsync with three differences. A new
            // local task gets no initial log record, its AuditorBatchId is null when there is no
            // batch view model, and facing rows are always rebuilt, with no skipped-task branch.
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                taskViewModel._mdbgTrackId = Guid.NewGuid().ToString();

                await EnsureInitializedAsync( );

                CollectableTaskEntity taskEntity = taskViewModel.GetOriginalEntity();

                if (taskEntity == null)
                {
                    if (!taskViewModel.Id.StartsWith("lgid:"))
                        throw new InvalidOperationException($"There is no {ModelConsts.CollectableTaskTypename} ith id {taskViewModel.Id} ");

                    if (
                        taskViewModel.CF_IsCreatedByAuditorApp == null ||
                        taskViewModel.CF_IsCreatedByAuditorApp.Value == false
                        )
                        throw new InvalidOperationException($"ViewModel represents a new task but CF_IsCreatedByAuditorApp='{taskViewModel.CF_IsCreatedByAuditorApp}'");


                    if (string.IsNullOrWhiteSpace(taskViewModel.CF_CreatedByAuditorAppTaskGuid))
                        throw new InvalidOperationException($"ViewModel represents a new task but CF_CreatedByAuditorAppTaskGuid='{taskViewModel.CF_CreatedByAuditorAppTaskGuid}'");


                    // int.MinValue sorts this task ahead of every other row in ascending
                    // BatchInsertOrderIndex order. GetMinimumBatchRankByOrderIndex ignores it,
                    // because that method only considers non-negative indexes.
                    taskEntity = new CollectableTaskEntity()
                    {
                        Id = taskViewModel.Id,
                        CF_CreatedByAuditorAppTaskGuid = taskViewModel.CF_CreatedByAuditorAppTaskGuid,
                        CF_IsCreatedByAuditorApp = taskViewModel.CF_IsCreatedByAuditorApp,
                        AuditorBatchId = taskViewModel.ActiveBatchViewModel?.Id,
                        CF_CreatedBy = taskViewModel.CF_CreatedBy,
                        CF_CreatedAt = taskViewModel.CF_CreatedAt,
                        CF_LastUpdatedAt = DateTimeOffset.Now,
                        CF_LastUpdatedBy = _activeUserInfo.ActiveUsername,
                        BatchInsertOrderIndex = int.MinValue
                    };

                    await conn.InsertAsync(taskEntity);
                }
                else
                    taskViewModel.UpdateLastChangedTime(DateTimeOffset.Now);

                // making sure we do not overwrite some changes to taskViewModel using outdated data from entity
                // is because this is a parallel operation changes can happen between readActiveBatch - this could happen when another 
                // tables like here active_batch are changed
                if (CheckIfViewModelUpdated_WithConnectionMutex(taskViewModel, taskEntity))
                {
                    UpdateEntityFromViewModel(taskViewModel, taskEntity);

#pragma warning disable CS0618
                    taskEntity.CF_LogArray.LogRecords.Add(new LogRecord
                    {
                        CF_ActorUserName = _activeUserInfo.ActiveUsername,
                        CF_EventDateTime = DateTimeOffset.Now,
                        CF_Message = $"Replacedd task TaskId={taskViewModel.Id} ({typeof(TaskViewModel).FullName}) with task from local app",
                    });
#pragma warning restore CS0618

                    await conn.InsertOrReplaceAsync(taskEntity);

                    await UpdateFacingTypes_WithDbMutex(conn, taskViewModel);
                }

                TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();
            }
            finally
            {
                cleanUpAction();
            }
        }


        public async Task UpdateTaskFromViewModel(TaskViewModel taskViewModel)
        {
            // The dirty-facing marker is cleared before any database work, so it is cleared even
            // when a later step throws.
            if(taskViewModel.CF_SetDirtyFacingTypes != null)
            {
                taskViewModel.CF_SetDirtyFacingTypes = null;
            }

            taskViewModel._mdbgTrackId = Guid.NewGuid().ToString();


            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                // Unlike in the queue methods, the change time is set before the lookup, for new
                // and existing tasks alike.
                taskViewModel.UpdateLastChangedTime(DateTimeOffset.Now);

                await EnsureInitializedAsync( );

                CollectableTaskEntity taskEntity = taskViewModel.GetOriginalEntity();

                if( taskEntity == null )
                {
                    // entity does not exist - this is a new task, insert it
                    // post conditions to insert
                    //
                    // Id that starts with "lgid:"
                    // CF_IsCreatedByAuditorApp == true
                    // CF_CreatedByAuditorAppTaskGuid != null
                    if (!taskViewModel.Id.StartsWith("lgid:"))
                        throw new InvalidOperationException($"There is no {ModelConsts.CollectableTaskTypename} ith id {taskViewModel.Id} ");

                    if (
                        taskViewModel.CF_IsCreatedByAuditorApp == null || 
                        taskViewModel.CF_IsCreatedByAuditorApp.Value == false 
                        )
                        throw new InvalidOperationException($"ViewModel represents a new task but CF_IsCreatedByAuditorApp='{taskViewModel.CF_IsCreatedByAuditorApp}'");


                    if (string.IsNullOrWhiteSpace(taskViewModel.CF_CreatedByAuditorAppTaskGuid))
                        throw new InvalidOperationException($"ViewModel represents a new task but CF_CreatedByAuditorAppTaskGuid='{taskViewModel.CF_CreatedByAuditorAppTaskGuid}'");


                    // A new row gets the same shape as in the append path and is placed last with
                    // int.MaxValue, but no creation log record is added.
                    taskEntity = new CollectableTaskEntity()
                    {
                        Id = taskViewModel.Id,
                        CF_CreatedByAuditorAppTaskGuid = taskViewModel.CF_CreatedByAuditorAppTaskGuid,
                        CF_IsCreatedByAuditorApp = taskViewModel.CF_IsCreatedByAuditorApp,
                        AuditorBatchId = taskViewModel.ActiveBatchViewModel.Id,
                        CF_CreatedBy = taskViewModel.CF_CreatedBy,
                        CF_CreatedAt = taskViewModel.CF_CreatedAt,
                        CF_LastUpdatedAt = DateTimeOffset.Now,
                        CF_LastUpdatedBy = _activeUserInfo.ActiveUsername,
                        BatchInsertOrderIndex = int.MaxValue
                    };

                    await conn.InsertAsync(taskEntity);
                }

                // this is the same for collection, active, skipped and cancelled tasks
                if (CheckIfViewModelUpdated_WithConnectionMutex(taskViewModel, taskEntity))
                {
                    UpdateEntityFromViewModel(taskViewModel, taskEntity);
                    await conn.InsertOrReplaceAsync(taskEntity);

                    // this is the same for collection, active, skipped and cancelled tasks
                    await UpdateFacingTypes_WithDbMutex(conn, taskViewModel);
                }

                TouchLastUpdateOfTaskOrBatchFromViewModel_WithDbMutex();

            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task RemoveTaskFromActiveBatchInQueue(CollectableTaskEntity taskEntity)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await EnsureInitializedAsync( );
                // DeleteAsync removes the row of the entity's mapped table whose primary key
                // matches the given entity.
                await conn.DeleteAsync(taskEntity);
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task RemoveTaskFromActiveBatchInQueueByBatchId(string batchId, string taskDefinitionId)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await EnsureInitializedAsync( );

                // Matches on both the batch and the task definition, so a row for the same
                // definition in another batch is kept.
                var entities = await conn.Table<CollectableTaskEntity>()
                                         .Where(b => b.AuditorBatchId == batchId && b.TaskDefinitionId == taskDefinitionId)
                                         .ToListAsync();

                // When nothing matches, nothing is deleted.
                var taskEntity = entities.FirstOrDefault();

                // Only the first matching row is deleted; any further rows with the same batch and
                // definition remain.
                if (taskEntity != null)
                    await conn.DeleteAsync(taskEntity);
            }
            finally
            {
                cleanUpAction();
            }
        }

        const int BILLION = 1000 * 1000 * 1000;

        /// <param name="upperBound">Not included in the search, same as in standard List params.</param>
        async Task<int> GetMinimumBatchRankByOrderIndex(SQLiteAsyncConnection conn, int lowerBoundIncluded, int upperBound)
        {
            if (LOG_TIMING_DETAILED)
                Logger.Debug($"AAA GetMinimumBatchRankByOrderIndex - {typeof(LocalAuditorBatchRepository).Name}  L={lowerBoundIncluded}     U={upperBound}");

            // Restricts the search to the half-open range [lowerBoundIncluded, upperBound), as the
            // parameter note states.
            var tableQuery = conn.Table<CollectableTaskEntity>().Where(i => 
                                    i.BatchInsertOrderIndex >= lowerBoundIncluded && 
                                    i.BatchInsertOrderIndex < upperBound
                               );

            // Negative indexes, such as the int.MinValue given to front-inserted tasks, are
            // skipped, and the lowest remaining index is taken.
            var first = await tableQuery
                       .Where(i => i.BatchInsertOrderIndex >= 0)
                       .OrderBy(i => i.BatchInsertOrderIndex)
                       .FirstOrDefaultAsync( );

            // Example: with stored indexes int.MinValue, 3, 7 and 12, bounds -10 and 10 give 3.
            // Bounds 8 and 10 give 0, which is the same result a row at index 0 would give.
            int min = first?.BatchInsertOrderIndex ?? 0;

            return min;
        }

        public async Task<bool> IsTaskSkipped(string taskDefinitionId)
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await EnsureInitializedAsync();

                // Uses the first row with this definition id; a missing row and a null flag both
                // give false.
                var task = await conn.Table<CollectableTaskEntity>().Where(i => i.TaskDefinitionId == taskDefinitionId).FirstOrDefaultAsync();

                return  task?.CF_WasSkippedInActiveBatch == true;
            }
            finally
            {
                cleanUpAction();
            }
        }

        public async Task ClearActiveAssignmentId( )
        {
            var (conn, cleanUpAction) = await GetConnectionAsync();

            try
            {
                await EnsureInitializedAsync( );

                // Zero rows leaves the database unchanged; this method does not create the
                // singleton row.
                var infos = await conn.Table<ActiveAssignmentEntity>( ).Where(i => i.Id == ActiveAssignmentEntity.ActiveAssignmentId).ToListAsync( );
                if(infos.Count == 1)
                {
                    var info = infos[ 0 ];
                    // The read row is written back, so LastSessionActionAt keeps its stored value
                    // and only the assignment id becomes null.
                    info.ActiveBatchAssignmentId = null;

                    await conn.UpdateAsync(info);
                }
                else 
                if (infos.Count > 1)
                    throw new InvalidOperationException($"More records of {nameof(ActiveAssignmentEntity)} count: {infos.Count}");

            }
            finally
            {
                cleanUpAction();
            }

        }


        static async Task UpdateFacingTypes_WithDbMutex(SQLiteAsyncConnection conn, TaskViewModel taskViewModel)
        {
            // May be null when the task has no batch view model; the same value is used in the
            // delete filter and in every new row.
            var auditorBatchId = taskViewModel.ActiveBatchViewModel?.Id;

            // Existing facing rows for this batch and task definition are removed first, so the
            // inserts below replace them instead of adding to them.
            await conn
                    .Table<CollectableTaskFacingEntity>()
                    .DeleteAsync(a => a.AuditorBatchId == auditorBatchId && a.TaskDefinitionId == taskViewModel.TaskDefinitionId);


            List<CollectableTaskFacingEntity> entities;

            // Planned facing types are stored with brand "-", neither custom nor substitute, and a
            // count of 0.
            entities = taskViewModel.CF_ActualFacingTypeViewModels?
                          .Select(i =>
                              new CollectableTaskFacingEntity()
                              {
                                  AuditorBatchId = auditorBatchId,
                                  TaskDefinitionId = taskViewModel.TaskDefinitionId,
                                  FacingType = i.FacingType,
                                  FacingBrand = "-",
                                  IsCustom = false,
                                  IsSubstitute = false,
                                  CustomCount = 0,
                              })
                          .ToList();

            // A null collection inserts nothing for its group; the other groups are still written.
            // For example, 2 planned items, 1 out-of-plan item and null substitutes leave 3 facing
            // rows.
            if (entities != null)
                await conn.InsertAllAsync(entities);

            // Out-of-plan facings keep their own brand and CustomCount and are flagged IsCustom.
            entities = taskViewModel.CF_ActualFacingTypeOutOfPlanViewModels?
                      .Select(i =>
                          new CollectableTaskFacingEntity()
                          {
                              AuditorBatchId = auditorBatchId,
                              TaskDefinitionId = taskViewModel.TaskDefinitionId,
                              FacingType = i.FacingType,
                              FacingBrand = i.FacingBrand,
                              IsCustom = true,
                              IsSubstitute = false,
                              CustomCount = i.CustomCount,
                          })
                      .ToList();

            if (entities != null)
                await conn.InsertAllAsync(entities);


            // Substituted facings are flagged IsSubstitute and use brand "-" with a count of 0.
            entities = taskViewModel.CF_ActualFacingTypeSubstitutedViewModels?
                      .Select(i =>
                          new CollectableTaskFacingEntity()
                          {
                              AuditorBatchId = auditorBatchId,
                              TaskDefinitionId = taskViewModel.TaskDefinitionId,
                              FacingType = i.FacingType,
                              FacingBrand = "-",
                              IsCustom = false,
                              IsSubstitute = true,
                              CustomCount = 0,
                          })
                      .ToList();

            if (entities != null)
                await conn.InsertAllAsync(entities);
        }

        async Task EnsureInitializedAsync()
        {
            // Awaiting the lazy connection ensures Init has finished. After the first completion,
            // the await returns the cached connection without running Init again.
            await AsyncConnection;
        }

        /// <summary>
        /// Set by Dispose; a second Dispose call checks it and throws.
        /// </summary>
        bool _isDisposed = false;

        /// <summary>
        /// Implementation of <see cref="IDisposable"/> pattern.
        /// </summary>
        public void Dispose()
        {
            // Disposing twice throws InvalidOperationException instead of being ignored.
            if (_isDisposed)
                throw new InvalidOperationException($"{GetType().Name} object already disposed! ");

            // Drops the user info, the mapper and both mutex references before marking the
            // instance disposed.
            _activeUserInfo = null;
            _modelMapper = null;
            _dbOperationMutex = null;
            _connectionMutex = null;

            _isDisposed = true;
        }

    }
}
