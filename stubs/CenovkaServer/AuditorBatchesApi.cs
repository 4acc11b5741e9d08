// Stands in for the maker's server (and the sign-in service), written from the app's calls in
// src/ZenbeFen (ZenbeFen/Services/AuditorBatchesHttpClient.cs): the auditor-batches API at the
// routes of part 001's AuditorBatchControllerRoutes, with part 001's DTOs as JSON (Newtonsoft, as
// the app reads and writes them), over the in-memory Store. Group uploads and the recalculation
// trigger come gzip-compressed (Content-Encoding: gzip).
using System.Globalization;
using System.IO.Compression;
using System.Text;
using Cenovka.CrossStack.Shared.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using R = Cenovka.CrossStack.Shared.AuditorBatchControllerRoutes;

namespace CenovkaServer;

public static class AuditorBatchesApi
{
    private const string P = R.ControllerPrefix;

    private sealed class ApiError(int status, string message) : Exception(message)
    {
        public int Status { get; } = status;
    }

    public static void MapAuditorBatchesApi(this WebApplication app, Store store, BlobSas blobs)
    {
        var log = app.Logger;

        // Turns an ApiError or unreadable body into a plain-text error status.
        async Task<IResult> Guarded(Func<Task<IResult>> handler)
        {
            try { return await handler(); }
            catch (ApiError e) { return Results.Text(e.Message, statusCode: e.Status); }
        }

        app.MapGet($"{P}/{R.GetAppUserInfoSuffix}", (HttpContext ctx) =>
        {
            var user = User(ctx);
            lock (store.Gate)
                return Json(new AppUserInfoDto
                {
                    UserId = user.Id.ToString(),
                    Username = user.UserName,
                    EnableAutomaticProjectAssignment = user.EnableAutomaticProjectAssignment,
                });
        });

        app.MapGet($"{P}/{R.GetUploadDataBasicInfoDtoForUserSuffix}", Handler(ctx => Guarded(async () =>
        {
            var user = User(ctx);
            var tokenProjects = (Principal(ctx).FindFirst(Cenovka.CrossStack.Shared.ClaimsNames.ProjectsWithAuditorAccess)?.Value ?? "")
                .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => Guid.TryParse(s, out var g) ? g : Guid.Empty).ToHashSet();
            var sasUri = await SasOrError(blobs, store.Config.LogContainer, ctx.RequestAborted, log);
            lock (store.Gate)
                return Json(new UploadDataBasicInfoDto
                {
                    CurrentServerTime = DateTimeOffset.Now + store.ClockOffset,
                    // Batches given to the auditor in a project the access token does not name yet:
                    // the app asks the user to sign in again.
                    AssignedBatchesWithoutAssociatedClaim = store.Batches
                        .Where(b => b.AssignedAuditorId == user.Id && IsActive(b) && !tokenProjects.Contains(b.ProjectId))
                        .Select(b => b.Id.ToString()).ToList(),
                    AppRequiredMajorVersion = store.Config.AppRequiredMajorVersion,
                    AppRequiredMinorVersion = store.Config.AppRequiredMinorVersion,
                    AppRequiredBuildVersion = store.Config.AppRequiredBuildVersion,
                    UploadLogSasUri = sasUri,
                });
        })));

        app.MapGet($"{P}/{R.GetUploadMediaInfoSuffix}", Handler(ctx => Guarded(async () =>
            Json(new UploadMediaInfoDto { SasUri = await SasOrError(blobs, store.Config.MediaContainer, ctx.RequestAborted, log) }))));

        // The auditor's batches: the active ones, and those the device holds that are still the
        // auditor's (so a closed one reaches the device as closed). Left out ones get hidden on the device.
        app.MapPost($"{P}/{R.GetActiveOrAlreadyDownloadedBatchesByDeviceForCurrentUserSuffix}", Handler(ctx => Guarded(async () =>
        {
            var user = User(ctx);
            var onDevice = (await ReadBody<RemoteDeviceBatchesCollectionDto>(ctx.Request))?.Ids ?? new List<Guid>();
            lock (store.Gate)
                return Json(store.Batches
                    .Where(b => b.AssignedAuditorId == user.Id && (IsActive(b) || onDevice.Contains(b.Id)))
                    .Select(b => new CollectableAuditorBatchBasicInfoDto
                    {
                        Id = b.Id,
                        AssignedAuditorId = b.AssignedAuditorId,
                        ProjectId = b.ProjectId,
                        BasketName = b.Dto.BasketName,
                        ServerLastGeneratedOrUpdatedAt = b.Dto.ServerLastGeneratedOrUpdatedAt,
                        ServerFirstDownloadedByAuditorAt = b.Dto.ServerFirstDownloadedByAuditorAt,
                    }).ToList());
        })));

        app.MapGet($"{P}/{R.GetBatchWithoutTasksRouteTemplate}", (HttpContext ctx, Guid projectId, string auditorId, Guid batchId) => Guarded(() =>
        {
            lock (store.Gate)
            {
                var batch = UserBatch(store, ctx, projectId, batchId, auditorId);
                return Task.FromResult(Json(batch.Dto));
            }
        }));

        app.MapGet($"{P}/{R.GetBatchWithTasksRouteTemplate}", (HttpContext ctx, Guid projectId, string auditorId, Guid batchId) => Guarded(() =>
        {
            lock (store.Gate)
            {
                var batch = UserBatch(store, ctx, projectId, batchId, auditorId);
                var json = Store.ToJObject(batch.Dto);
                json[nameof(CollectableAuditorBatchWithTasksDto.CollectableTaskDtos)] =
                    JArray.FromObject(batch.Tasks.OrderBy(t => t.BatchInsertOrderIndex), JsonSerializer.Create(Store.JsonSettings));
                return Task.FromResult(Json(json));
            }
        }));

        app.MapGet($"{P}/{R.GetTasksWithTimestampChangeAfterFormatString}",
            (HttpContext ctx, Guid projectId, string auditorId, Guid batchId, string latestChangeTimestamp) => Guarded(() =>
        {
            var after = ParseRouteTimestamp(latestChangeTimestamp);
            lock (store.Gate)
            {
                var batch = UserBatch(store, ctx, projectId, batchId, auditorId);
                var changed = batch.Tasks
                    .Where(t => (t.ServerTimestampDataOrDefinitionLastUpdatedAt ?? DateTimeOffset.MinValue) > after)
                    .OrderBy(t => t.BatchInsertOrderIndex).ToList();
                return Task.FromResult(Json(changed));
            }
        }));

        app.MapPost($"{P}/{R.ConfirmBatchDownloadedRouteTemplate}", (HttpContext ctx, Guid projectId, string auditorId, Guid batchId) => Guarded(() =>
        {
            lock (store.Gate)
            {
                var batch = UserBatch(store, ctx, projectId, batchId, auditorId);
                if (batch.Dto.ServerFirstDownloadedByAuditorAt == null)
                {
                    batch.Dto.ServerFirstDownloadedByAuditorAt = store.Now();
                    log.LogInformation("batch {Batch} first downloaded by {User}", batchId, User(ctx).UserName);
                    store.Save();
                }
                return Task.FromResult(Results.Ok());
            }
        }));

        app.MapPost($"{P}/{R.GroupUploadForSkippedTasksV2RouteTemplate}", (HttpContext ctx, Guid projectId, Guid batchId) => Guarded(async () =>
        {
            var user = User(ctx);
            var skipped = await ReadBody<List<SkippedTaskDto>>(ctx.Request) ?? throw new ApiError(400, "A list of skipped tasks is required.");
            var result = new GroupUploadOperationV2ResultDto();
            lock (store.Gate)
            {
                var batch = UserBatch(store, ctx, projectId, batchId, null);
                foreach (var item in skipped.Where(s => s != null))
                {
                    var probe = new CollectableTaskDataDto
                    {
                        Id = item.TaskId ?? Guid.Empty,
                        LocalDbId = item.LocalDbId,
                        CF_CreatedByAuditorAppTaskGuid = item.CF_CreatedByAuditorAppTaskGuid,
                    };
                    if (batch.Dto.ServerClosedAt != null) { result.AddErrorWithTaskIdOrLocalDbId(probe, probe.Id != Guid.Empty, "The batch is closed."); continue; }
                    if (probe.Id == Guid.Empty) { result.AddErrorWithTaskIdOrLocalDbId(probe, false, "A skipped task needs its server task id."); continue; }
                    var task = batch.Tasks.FirstOrDefault(t => t.Id == probe.Id);
                    if (task == null) { result.AddErrorWithTaskIdOrLocalDbId(probe, true, "The task does not exist in this batch."); continue; }

                    var now = store.Now();
                    task.CF_WasSkipped = true;
                    task.CF_CompletedAt = item.CF_CompletedAt ?? now;
                    task.CF_CompletedBy = item.CF_CompletedBy ?? user.UserName;
                    task.CF_LastUpdatedAt = item.CF_LastUpdatedAt ?? now;
                    task.CF_LastUpdatedBy = item.CF_LastUpdatedBy ?? user.UserName;
                    task.CF_CompletedByApplicationVersion = item.CF_CompletedByApplicationVersion;
                    task.ServerTimestampDataOrDefinitionLastUpdatedAt = now;
                    task.ServerTimestampDataOrDefinitionLastUpdatedBy = user.UserName;
                    result.ConfirmedUpdatedTasks.Add(task.Id);
                }
                log.LogInformation("skipped tasks for batch {Batch}: {Result}", batchId, result);
                store.Save();
            }
            return Json(result);
        }));

        app.MapPost($"{P}/{R.GroupUploadForFulfilIedTasksV2RouteTemplate}", (HttpContext ctx, Guid projectId, Guid batchId) => Guarded(async () =>
        {
            var user = User(ctx);
            var completed = await ReadBody<List<CollectableTaskDataDto>>(ctx.Request) ?? throw new ApiError(400, "A list of tasks is required.");
            var result = new GroupUploadOperationV2ResultDto();
            lock (store.Gate)
            {
                var batch = UserBatch(store, ctx, projectId, batchId, null);
                // A refused free item is reported without a server id (the DTO's own helper would
                // send Guid.Empty, which the app would take as the item's new id).
                void Refuse(CollectableTaskDataDto data, string message)
                {
                    if (data.Id == Guid.Empty && !string.IsNullOrWhiteSpace(data.LocalDbId))
                    {
                        result.NewFreeTasksIgnoredOnTheServer.Add(new IgnoredFreeItemDto { LocalDbId = data.LocalDbId, ServerTaskId = null });
                        result.AddErrorWithTaskIdOrLocalDbId(data, false, message);
                    }
                    else
                    {
                        result.AddErrorWithTaskIdOrLocalDbId(data, data.Id != Guid.Empty, message);
                    }
                }
                foreach (var data in completed.Where(d => d != null))
                {
                    if (batch.Dto.ServerClosedAt != null) { Refuse(data, "The batch is closed."); continue; }
                    if (data.Id != Guid.Empty)
                    {
                        var task = batch.Tasks.FirstOrDefault(t => t.Id == data.Id);
                        if (task == null) { Refuse(data, "The task does not exist in this batch."); continue; }
                        ApplyTaskData(store, data, task, batch.Id, user);
                        result.ConfirmedUpdatedTasks.Add(task.Id);
                        continue;
                    }

                    // A free item the auditor added on the device: created here, its new id sent back.
                    if (string.IsNullOrWhiteSpace(data.LocalDbId)) { Refuse(data, "A new free item needs its LocalDbId."); continue; }
                    if (batch.Dto.EnableFreeItemCollection != true) { Refuse(data, "Free items are not collected in this batch."); continue; }
                    // Sent again after a lost answer: the item made the first time is reused.
                    var freeTask = data.CF_CreatedByAuditorAppTaskGuid == null ? null
                        : batch.Tasks.FirstOrDefault(t => t.CF_CreatedByAuditorAppTaskGuid == data.CF_CreatedByAuditorAppTaskGuid);
                    if (freeTask == null)
                    {
                        freeTask = new CollectableTaskDto
                        {
                            Id = Guid.NewGuid(),
                            BatchInsertOrderIndex = batch.Tasks.Select(t => t.BatchInsertOrderIndex).DefaultIfEmpty(0).Max() + 1,
                        };
                        batch.Tasks.Add(freeTask);
                    }
                    ApplyTaskData(store, data, freeTask, batch.Id, user);
                    freeTask.CF_IsCreatedByAuditorApp = true;
                    freeTask.CF_CreatedAt ??= freeTask.ServerTimestampDataOrDefinitionLastUpdatedAt;
                    freeTask.CF_CreatedBy ??= user.UserName;
                    freeTask.SkuDescription ??= data.CF_Description;
                    freeTask.SkuPrimaryEan ??= data.CF_EAN;
                    result.ConfirmedNewFreeTasks.Add(new FreeItemDto { LocalDbId = data.LocalDbId, ServerTaskId = freeTask.Id });
                }
                log.LogInformation("fulfilled tasks for batch {Batch}: {Result}", batchId, result);
                store.Save();
            }
            return Json(result);
        }));

        // The batch's own data from the device: completion of the whole batch (or its reopening).
        app.MapPost($"{P}/{R.UpdateBatchLocalDataRouteTemplate}", (HttpContext ctx, Guid projectId, string auditorId, Guid batchId) => Guarded(async () =>
        {
            var user = User(ctx);
            var data = await ReadBody<CollectableAuditorBatchBasicInfoAndLocalDataDto>(ctx.Request) ?? throw new ApiError(400, "Batch data is required.");
            if (data.Id != batchId) throw new ApiError(400, $"The body is for batch {data.Id}, the route for batch {batchId}.");
            lock (store.Gate)
            {
                var batch = UserBatch(store, ctx, projectId, batchId, auditorId);
                if (batch.Dto.ServerClosedAt != null) throw new ApiError(409, $"Batch {batchId} is closed.");
                var now = store.Now();
                batch.Dto.CF_CompletedAt = data.CF_CompletedAt;
                batch.Dto.CF_CompletedBy = data.CF_CompletedBy;
                batch.Dto.ServerCompletedAt = data.CF_CompletedAt == null ? null : batch.Dto.ServerCompletedAt ?? now;
                batch.Dto.ServerLastGeneratedOrUpdatedAt = now;
                batch.Dto.ServerLastGeneratedOrUpdatedBy = user.UserName;
                log.LogInformation("batch {Batch} data from {User}: completed {Completed}", batchId, user.UserName, data.CF_CompletedAt);
                store.Save();
                return Json(batch.Dto);
            }
        }));

        // Asks the server to recount the batches' tasks; the counts are logged and answered.
        app.MapPost($"{P}/{R.RecalculateCountOfTaksTrigger}", Handler(ctx => Guarded(async () =>
        {
            var user = User(ctx);
            var batchesByProject = await ReadBody<Dictionary<Guid, HashSet<Guid>>>(ctx.Request) ?? new Dictionary<Guid, HashSet<Guid>>();
            var counts = new Dictionary<Guid, object>();
            lock (store.Gate)
            {
                foreach (var (projectId, batchIds) in batchesByProject)
                foreach (var batchId in batchIds ?? new HashSet<Guid>())
                {
                    var batch = store.FindBatch(batchId);
                    if (batch == null || batch.ProjectId != projectId || batch.AssignedAuditorId != user.Id) continue;
                    var tasks = batch.Tasks;
                    counts[batchId] = new
                    {
                        Total = tasks.Count,
                        Completed = tasks.Count(t => t.CF_CompletedAt != null && t.CF_WasSkipped != true),
                        Skipped = tasks.Count(t => t.CF_WasSkipped == true),
                        ToDo = tasks.Count(t => t.CF_CompletedAt == null),
                    };
                }
            }
            log.LogInformation("recalculated task counts: {Counts}", JsonConvert.SerializeObject(counts));
            return Json(counts);
        })));

        // A work request: the batches with the request's sync code, wave code and store id go to the auditor.
        app.MapPost($"{P}/{R.AssignBatchToTheAuditor}", Handler(ctx => Guarded(async () =>
        {
            var user = User(ctx);
            var request = await ReadBody<RequestedBatchDto>(ctx.Request) ?? throw new ApiError(400, "A work request is required.");
            if (string.IsNullOrWhiteSpace(request.SyncCode) || string.IsNullOrWhiteSpace(request.WaveCode) || string.IsNullOrWhiteSpace(request.StoreId))
                throw new ApiError(400, "SyncCode, WaveCode and StoreId are all required.");
            static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
            var result = new AssignRequestedBatchesResultDto();
            lock (store.Gate)
            {
                if (!user.EnableAutomaticProjectAssignment)
                    throw new ApiError(403, $"Automatic assignment of work is not enabled for {user.UserName}.");
                var matching = store.Batches.Where(b => Same(b.SyncCode, request.SyncCode) && Same(b.WaveCode, request.WaveCode) && Same(b.StoreId, request.StoreId));
                foreach (var batch in matching)
                {
                    if (batch.AssignedAuditorId == user.Id) { result.AddBatchIdToTheList(batch.Id); continue; }
                    if (batch.AssignedAuditorId != null) { result.AddMessageToTheDictionary(batch.Id, "The batch is already assigned to another auditor."); continue; }
                    if (batch.Dto.ServerClosedAt != null) { result.AddMessageToTheDictionary(batch.Id, "The batch is closed."); continue; }
                    if (batch.Dto.ServerActivatedAt == null) { result.AddMessageToTheDictionary(batch.Id, "The batch is not activated yet."); continue; }

                    batch.AssignedAuditorId = user.Id;
                    batch.Dto.AssignedAuditorUsername = user.UserName;
                    batch.Dto.ServerFirstDownloadedByAuditorAt = null;
                    batch.Dto.ServerLastGeneratedOrUpdatedAt = store.Now();
                    batch.Dto.ServerLastGeneratedOrUpdatedBy = user.UserName;
                    if (!user.ProjectIds.Contains(batch.ProjectId)) user.ProjectIds.Add(batch.ProjectId);
                    result.AddBatchIdToTheList(batch.Id);
                    log.LogInformation("assigned batch {Batch} to {User}", batch.Id, user.UserName);
                }
                store.Save();
            }
            return Json(result);
        })));
    }

    /// <summary>Keeps a handler that takes only the HttpContext a route handler (its IResult is written), not a RequestDelegate.</summary>
    private static Delegate Handler(Func<HttpContext, Task<IResult>> handler) => handler;

    private static AuditorRecord User(HttpContext ctx) => (AuditorRecord)ctx.Items[SignIn.AuditorItem];

    private static System.Security.Claims.ClaimsPrincipal Principal(HttpContext ctx) => (System.Security.Claims.ClaimsPrincipal)ctx.Items[SignIn.PrincipalItem];

    private static bool IsActive(BatchRecord b) => b.Dto.ServerActivatedAt != null && b.Dto.ServerClosedAt == null;

    /// <summary>The batch of the project, assigned to the signed-in auditor (and to the route's auditor, if given); else 404/403.</summary>
    private static BatchRecord UserBatch(Store store, HttpContext ctx, Guid projectId, Guid batchId, string routeAuditorId)
    {
        var user = User(ctx);
        var batch = store.FindBatch(batchId);
        if (batch == null || batch.ProjectId != projectId)
            throw new ApiError(404, $"Batch {batchId} does not exist in project {projectId}.");
        if (routeAuditorId != null && Guid.TryParse(routeAuditorId, out var routeAuditor) && routeAuditor != user.Id)
            throw new ApiError(403, $"Auditor {routeAuditor} is not the signed-in user.");
        if (batch.AssignedAuditorId != user.Id)
            throw new ApiError(403, $"Batch {batchId} is not assigned to {user.UserName}.");
        return batch;
    }

    /// <summary>Copies the collected data (every CollectableTaskDataDto field) onto the server's task and stamps the change.</summary>
    private static void ApplyTaskData(Store store, CollectableTaskDataDto data, CollectableTaskDto task, Guid batchId, AuditorRecord user)
    {
        var id = task.Id;
        Store.Populate(Store.ToJObject(data), task);
        task.Id = id;
        task.AuditorBatchId = batchId;
        task.LocalDbId = null;
        foreach (var facing in task.Facings ?? new List<CollectableTaskFacingDataDto>())
            if (facing.Id == Guid.Empty) facing.Id = Guid.NewGuid();
        task.ServerTimestampDataOrDefinitionLastUpdatedAt = store.Now();
        task.ServerTimestampDataOrDefinitionLastUpdatedBy = user.UserName;
    }

    /// <summary>The route's timestamp, as the app writes it: yyyyMMddTHHmmssfffffffZ (UTC).</summary>
    private static DateTimeOffset ParseRouteTimestamp(string text)
    {
        if (DateTimeOffset.TryParseExact(text, "yyyyMMdd'T'HHmmssfffffff'Z'", CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var value))
            return value;
        if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out value))
            return value;
        throw new ApiError(400, $"'{text}' is not a timestamp (expected yyyyMMddTHHmmssfffffffZ).");
    }

    private static async Task<string> SasOrError(BlobSas blobs, string container, CancellationToken cancellationToken, ILogger log)
    {
        try
        {
            return await blobs.GetContainerSasUriAsync(container, cancellationToken);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
        {
            log.LogWarning("blob storage at {Endpoint} not reachable: {Error}", blobs.Endpoint, ex.Message);
            throw new ApiError(503, $"Blob storage at {blobs.Endpoint} is not reachable: {ex.GetType().Name}: {ex.Message}");
        }
    }

    /// <summary>The request's JSON body (gzip-compressed when Content-Encoding says so), read with Newtonsoft.</summary>
    private static async Task<T> ReadBody<T>(HttpRequest request)
    {
        Stream body = request.Body;
        if (request.Headers.ContentEncoding.Any(e => string.Equals(e?.Trim(), "gzip", StringComparison.OrdinalIgnoreCase)))
            body = new GZipStream(body, CompressionMode.Decompress);
        string text;
        try
        {
            using var reader = new StreamReader(body, Encoding.UTF8);
            text = await reader.ReadToEndAsync();
        }
        catch (InvalidDataException ex)
        {
            throw new ApiError(400, "The gzip body cannot be decompressed: " + ex.Message);
        }
        if (string.IsNullOrWhiteSpace(text)) return default;
        try
        {
            return JsonConvert.DeserializeObject<T>(text, Store.JsonSettings);
        }
        catch (JsonException ex)
        {
            throw new ApiError(400, $"The body is not a {typeof(T).Name}: {ex.Message}");
        }
    }

    private static IResult Json(object value)
        => Results.Content(JsonConvert.SerializeObject(value, Store.JsonSettings), "application/json; charset=utf-8");
}
