/*
 * Wraps the server's auditor-batch HTTP endpoints as typed async calls that return deserialized
 * DTOs or throw InvalidDomainOperationException with translated text. Every call takes a route
 * from AuditorBatchControllerRoutes and sends it through one lazily created IAppHttpClient that
 * the instance reuses and disposes. Each call then goes through up to three guarded stages:
 * sending, checking the status code, and reading the JSON body. A failure at any stage becomes an
 * InvalidDomainOperationException built from an ITranslatorService key.
 * GetActiveBatchesBasicInfoAsync is the only call that also touches local storage: it sends the
 * device's known batch ids and then passes the server's answer back to the repository.
 */
using Autofac.Features.Indexed;
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using mikonboard.shared.xapps;
using System.Text.Json;

namespace ZenbeFen.Services
{
    /// <summary>
    /// Instances hold one HTTP client for their whole life, so disposing the instance also ends
    /// every later request it could make.
    /// </summary>
    public class AuditorBatchesHttpClient : IAuditorBatchesHttpClient, IDisposable
    {
        private readonly IAppHttpClientFactory _clientFactory;
        private readonly IZenbeFenSettings _zenbeFenSettings;
        private readonly ILocalAuditorBatchRepository _localAuditorBatchRepository;
        private readonly ITranslatorService _translatorService;
        /// <summary>
        /// Stays null until the first request; GetOrCreateAppHttpClient fills it, and every later
        /// call on this instance goes through that same client.
        /// </summary>
        private IAppHttpClient _appHttpClientInternal;

        /// <summary>
        /// Only stores the dependencies; no HTTP client is created here, so building the object
        /// costs nothing until a request is made.
        /// </summary>
        public AuditorBatchesHttpClient(
            IAppHttpClientFactory clientFactory,
            IZenbeFenSettings zenbeFenSettings,
            ILocalAuditorBatchRepository localAuditorBatchRepository,
            ITranslatorService translatorService)
        {
            _clientFactory = clientFactory;
            _zenbeFenSettings = zenbeFenSettings;
            _localAuditorBatchRepository = localAuditorBatchRepository;
            _translatorService = translatorService;
        }

        /// <summary>
        /// Fetches the server's user info for the signed-in user; the user id appears only in error
        /// messages and is not sent as a parameter.
        /// </summary>
        public async Task<AppUserInfoDto> GetAppUserInfoAsync()
        {
            var uri = AuditorBatchControllerRoutes.GetAppUserInfoRoute();
            // Read before the request so that all three failure messages can name the same user,
            // e.g. id "42" yields "Unable to get app user info for current user with id 42."
            // followed by a newline and the translated text.
            var userId = _zenbeFenSettings.ActiveUserId;

            HttpResponseMessage result;
            // This catch only covers exceptions thrown while sending; an HTTP error status comes
            // back as a normal response and is handled by the status check below.
            try
            {
                result = await GetOrCreateAppHttpClient().GetAsync(uri);
            }
            catch (Exception ex)
            {
                var errorMessageFormat = "Unable to get app user info for current user with id {0}.\n" + _translatorService.GetText("UnableToGetAppUserInfo");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, userId),
                    ex
                );
            }

            // For a response that arrived but is not 2xx, whatever CheckLogAndReturnErrorMessage
            // extracts from it is passed as the exception's second argument in place of an inner
            // exception.
            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = "Unable to get app user info for current user with id {0}.\n" + _translatorService.GetText("UnableToGetAppUserInfo");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, userId),
                    errorMessage
                );
            }

            // A body that cannot be read as AppUserInfoDto is reported with the separate "parse"
            // text, so callers can tell a bad payload from a failed request.
            try
            {
                var appUserInfo = await result.Content.ReadAsJsonAsync<AppUserInfoDto>();

                return appUserInfo;
            }
            catch (Exception ex)
            {
                var errorMessageFormat = "Unable to parse app user info for current user with id {0}.\n" + _translatorService.GetText("UnableToParseAppUserInfo");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, userId),
                    ex
                );
            }
        }

        /// <summary>
        /// Sends the ids of local non-stale batches for the active user and receives the server's
        /// list of active or already downloaded batches. The repository then processes that list
        /// against the same ids before it is returned.
        /// </summary>
        public async Task<IEnumerable<CollectableAuditorBatchBasicInfoDto>> GetActiveBatchesBasicInfoAsync(CancellationToken cancellationToken)
        {
            var uri = AuditorBatchControllerRoutes.GetActiveOrAlreadyDownloadedBatchesForCurrentUserRoute();
            var username = _zenbeFenSettings.ActiveUsername;

            // Must run before the POST because its result is the request body; it is read for
            // ActiveUserId, while the error messages below use ActiveUsername.
            var deviceBatchIdsForCurrentUser = await _localAuditorBatchRepository
                .GetCurrentUserAssociatedNonStaleDeviceBatchesAsync
                (
                    _zenbeFenSettings.ActiveUserId,
                    cancellationToken
                );

            HttpResponseMessage result;
            try
            {
                result = await GetOrCreateAppHttpClient()
                    .PostAsync
                    (
                        uri,
                        deviceBatchIdsForCurrentUser
                    );
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToGetActiveBatchesForUser");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, username),
                    ex
                );
            }

            // Unlike the other two failure paths here, this one passes the translated template
            // directly, without string.Format and without the username.
            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToGetActiveBatchesForUser");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    errorMessageFormat,
                    errorMessage
                );
            }

            // The repository call sits inside this try, so an exception thrown while processing
            // the response is also reported with the "UnableToParseActiveBatchesForUser" text.
            try
            {
                var collectableAuditorBatchBasicInfoDtos = await result.Content.ReadAsJsonAsync<IEnumerable<CollectableAuditorBatchBasicInfoDto>>();

                // ToList turns the deserialized sequence into a list once, so the repository and
                // the caller receive the same list instead of each enumerating it again.
                var activeBatchesBasicInfoAsync = collectableAuditorBatchBasicInfoDtos.ToList();

                // Receives both the server's answer and the ids that were sent, so it can compare
                // what the device had with what the server returned.
                await _localAuditorBatchRepository
                    .ProcessGetActiveBatchesBasicInfoResponse
                    (
                        activeBatchesBasicInfoAsync,
                        deviceBatchIdsForCurrentUser
                    );

                return activeBatchesBasicInfoAsync;
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToParseActiveBatchesForUser");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, username),
                    ex
                );
            }
        }

        /// <summary>
        /// Creates the client on the first call and returns the stored one on every later call,
        /// through null-coalescing on the field.
        /// </summary>
        private IAppHttpClient GetOrCreateAppHttpClient()
        {
            return _appHttpClientInternal ?? (_appHttpClientInternal = _clientFactory.CreateNew());
        }

        /// <summary>
        /// Downloads one batch including its tasks; the route is built from project, auditor and
        /// batch ids, and auditorId fills the {0} placeholder in every error message.
        /// </summary>
        public async Task<CollectableAuditorBatchWithTasksDto> GetBatchWithTasksAsync(Guid projectId, Guid auditorId, Guid batchId, CancellationToken cancellationToken)
        {
            var uri = AuditorBatchControllerRoutes.GetUriPartForGetBatchWithTasks(projectId, auditorId, batchId);
            HttpResponseMessage result;
            try
            {
                // The cancellation token is not passed to GetAsync, so the request runs until the
                // client finishes or throws.
                result = await GetOrCreateAppHttpClient().GetAsync(uri);
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToGetActiveBatchesWithTask");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, auditorId),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToGetActiveBatchesWithTask");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, auditorId),
                    errorMessage
                );
            }

            try
            {
                var collectableAuditorBatchWithTasksDto = await result.Content.ReadAsJsonAsync<CollectableAuditorBatchWithTasksDto>();

                return collectableAuditorBatchWithTasksDto;
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToParseActiveBatchesForAuditor");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, auditorId),
                    ex
                );
            }
        }

        /// <summary>
        /// Same three-stage flow as GetBatchWithTasksAsync, but it uses the route and DTO for a
        /// batch without tasks and its own translation keys.
        /// </summary>
        public async Task<CollectableAuditorBatchWithoutTasksDto> GetBatchWithoutTasksAsync(Guid projectId, Guid auditorId, Guid batchId, CancellationToken cancellationToken)
        {
            var uri = AuditorBatchControllerRoutes.GetUriPartForGetBatchWithoutTasks(projectId, auditorId, batchId);
            HttpResponseMessage result;
            try
            {
                result = await GetOrCreateAppHttpClient().GetAsync(uri);
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToGetActiveBatches");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, auditorId),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToGetActiveBatches");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, auditorId),
                    errorMessage
                );
            }

            try
            {
                var collectableAuditorBatchWithTasksDto = await result.Content.ReadAsJsonAsync<CollectableAuditorBatchWithoutTasksDto>();

                return collectableAuditorBatchWithTasksDto;
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToParseActiveBatches");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, auditorId),
                    ex
                );
            }
        }

        /// <summary>
        /// Downloads the tasks of one batch whose timestamps changed after latestLocalServer; the
        /// route helper turns the project, auditor, batch ids and the time into the request URI.
        /// </summary>
        public async Task<IEnumerable<CollectableTaskDto>> GetTasksWithTimestampChangeAfter(Guid projectId, Guid auditorId, Guid batchId, DateTimeOffset? latestLocalServer, CancellationToken cancellationToken)
        {
            // A null timestamp is replaced by DateTimeOffset.MinValue, so a batch with no stored
            // server time asks for changes after the earliest representable instant.
            var uri = AuditorBatchControllerRoutes.GetUriForGetTasksWithTimestampChangeAfter(projectId, auditorId, batchId, latestLocalServer ?? DateTimeOffset.MinValue);
            HttpResponseMessage result;
            try
            {
                result = await GetOrCreateAppHttpClient().GetAsync(uri);
            }
            catch (Exception ex)
            {
                // Three arguments are supplied, batchId as {0}, auditorId as {1} and the request
                // uri as {2}; string.Format ignores any that the translated template does not
                // reference.
                var errorMessageFormat = _translatorService.GetText("UnableToDownloadTaskForAuditor");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId, auditorId, uri),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToDownloadTaskForAuditor");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId, auditorId, uri),
                    errorMessage
                );
            }

            try
            {
                IEnumerable<CollectableTaskDto> tasks = await result.Content.ReadAsJsonAsync<IEnumerable<CollectableTaskDto>>();

                return tasks;
            }
            catch (Exception ex)
            {
                // The parse message takes its arguments in a different order, with auditorId as
                // {0} and batchId as {1}.
                var errorMessageFormat = _translatorService.GetText("UnableToParseDownloadTask");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, auditorId, batchId),
                    ex
                );
            }
        }

        /// <summary>
        /// Fetches the media-upload info; none of the messages here take arguments, so the
        /// translated text is used as is.
        /// </summary>
        public async Task<UploadMediaInfoDto> GetUploadMediaInfoDto(CancellationToken cancellationToken)
        {
            var uri = AuditorBatchControllerRoutes.GetUploadMediaInfoRoute();

            HttpResponseMessage result;
            try
            {
                result = await GetOrCreateAppHttpClient().GetAsync(uri);
            }
            catch (Exception ex)
            {
                var errorMessage = _translatorService.GetText("UnableToGetSasToken");
                throw new InvalidDomainOperationException
                (
                    errorMessage,
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageText = _translatorService.GetText("UnableToGetSasToken");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    errorMessageText,
                    errorMessage
                );
            }

            try
            {
                var uploadMediaInfoDto = await result.Content.ReadAsJsonAsync<UploadMediaInfoDto>();

                return uploadMediaInfoDto;
            }
            catch (Exception ex)
            {
                var errorMessageText = _translatorService.GetText("UnableToParseUploadMediaInfo");
                throw new InvalidDomainOperationException
                (
                    errorMessageText,
                    ex
                );
            }
        }

        /// <summary>
        /// Fetches the basic upload info for the current user, with a separate message for an
        /// expired login.
        /// </summary>
        public async Task<UploadDataBasicInfoDto> GetUploadDataBasicInfoDtoForUser(CancellationToken cancellationToken)
        {
            var uri = AuditorBatchControllerRoutes.GetUploadDataBasicInfoDtoForUserRoute();

            HttpResponseMessage result;
            try
            {
                result = await GetOrCreateAppHttpClient().GetAsync(uri);
            }
            catch(InvalidDomainOperationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                var errorMessageText = _translatorService.GetText("UnableToVerifyCurrentTime");
                throw new InvalidDomainOperationException
                (
                    errorMessageText,
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                // A 401 gets the "YouNeedToRelogin" text so the user is told to sign in again; any
                // other non-success code, e.g. 500, gets the "UnableToVerifyCurrentTime" text.
                if(result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    var errorMessageText = _translatorService.GetText("YouNeedToRelogin");
                    var errorMessage = await result.CheckLogAndReturnErrorMessage();
                    throw new InvalidDomainOperationException
                    (
                        errorMessageText,
                        errorMessage
                    );
                }
                else
                {
                    var errorMessageText = _translatorService.GetText("UnableToVerifyCurrentTime");
                    var errorMessage = await result.CheckLogAndReturnErrorMessage();
                    throw new InvalidDomainOperationException
                    (
                        errorMessageText,
                        errorMessage
                    );
                }
            }

            try
            {
                var uploadDataRequestCheckDto = await result.Content.ReadAsJsonAsync<UploadDataBasicInfoDto>();

                return uploadDataRequestCheckDto;
            }
            catch (Exception ex)
            {
                var errorMessageText = _translatorService.GetText("UnableToParseUploadDataBasicInfoDto");
                throw new InvalidDomainOperationException
                (
                    errorMessageText,
                    ex
                );
            }
        }

        /// <summary>
        /// Uploads a single task to a route built from the project id and the task's own batch id
        /// and task id, then returns the server's copy of the task.
        /// </summary>
        [Obsolete("PostTaskUpdateAsync should not be used anymore - only batch update ")]
        public async Task<CollectableTaskDto> PostTaskUpdateAsync(Guid projectId, CollectableTaskDataDto taskDto, CancellationToken cancellationToken)
        {
            // Checked first because the id, batch id and the error messages below all read from
            // taskDto.
            if (taskDto == null) throw new ArgumentNullException(nameof(taskDto));

            var taskDtoId = taskDto.Id;
            var taskDtoAuditorBatchId = taskDto.AuditorBatchId;

            var uri = AuditorBatchControllerRoutes.GetUriForUploadTask(projectId, taskDtoAuditorBatchId, taskDtoId);
            HttpResponseMessage result;

            try
            {
                result = await GetOrCreateAppHttpClient()
                    .PostAsync
                    (
                        uri,
                        taskDto
                    );
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToUploadTask");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, taskDto.Id),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToUploadTask");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, taskDto.Id),
                    errorMessage
                );
            }


            try
            {
                var updatedTask = await result.Content.ReadAsJsonAsync<CollectableTaskDto>();

                return updatedTask;
            }
            catch (Exception ex)
            {
                // This message has no placeholder and is passed without formatting.
                var errorMessage = _translatorService.GetText("UnableToParseDownloadTasks");
                throw new InvalidDomainOperationException
                (
                    errorMessage,
                    ex
                );
            }
        }

        /// <summary>
        /// Uploads a list of skipped tasks for one batch with PostGzipAsync and returns the
        /// server's group result; a null list throws ArgumentNullException before any request is
        /// made.
        /// </summary>
        public async Task<GroupUploadOperationV2ResultDto> PostSkippedTasksUpdateAsync(Guid projectId, Guid batchId, List<SkippedTaskDto> skippedTaskDtos, CancellationToken cancellationToken)
        {
            if (skippedTaskDtos == null) throw new ArgumentNullException(nameof(skippedTaskDtos));

            var uri = AuditorBatchControllerRoutes.GetGroupUploadForSkippedTasksV2Route(projectId, batchId);

            HttpResponseMessage result;

            try
            {
                result = await GetOrCreateAppHttpClient()
                    .PostGzipAsync
                    (
                        uri,
                        skippedTaskDtos
                    );
            }
            catch (Exception ex)
            {
                // The doubled braces in the interpolated string produce a literal "{0}", which
                // string.Format then fills, e.g. batch id B gives "Unable to upload group of
                // skipped tasks for batch B." followed by a newline and the translated text.
                var errorMessageFormat = $"Unable to upload group of skipped tasks for batch {{0}}.\n" + _translatorService.GetText("UnableToUploadSkippedTasks");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = $"Unable to upload group of skipped tasks for batch {{0}}.\n" + _translatorService.GetText("UnableToUploadSkippedTasks");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId),
                    errorMessage
                );
            }


            try
            {
                var parsedResult = await result.Content.ReadAsJsonAsync<GroupUploadOperationV2ResultDto>();

                return parsedResult;
            }
            catch (Exception ex)
            {
                var errorMessage = $"Unable to parse GroupUploadOperationResultV2 for batch {{0}}.\n" + _translatorService.GetText("UnableToParseGroupUploadOperationResultV2Dto");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessage, batchId),
                    ex
                );
            }
        }

        /// <summary>
        /// Mirrors PostSkippedTasksUpdateAsync for completed tasks: it uses a different route and
        /// payload type but parses the same GroupUploadOperationV2ResultDto.
        /// </summary>
        public async Task<GroupUploadOperationV2ResultDto> PostFulfilledTasksUpdateAsync(Guid projectId, Guid batchId, List<CollectableTaskDataDto> completedTaskDtos, CancellationToken cancellationToken)
        {
            if (completedTaskDtos == null) throw new ArgumentNullException(nameof(completedTaskDtos));

            var uri = AuditorBatchControllerRoutes.GetGroupUploadForFulfilIedTasksV2Route(projectId, batchId);

            HttpResponseMessage result;

            try
            {
                result = await GetOrCreateAppHttpClient()
                    .PostGzipAsync
                    (
                        uri,
                        completedTaskDtos
                    );
            }
            catch (Exception ex)
            {
                // As with the skipped tasks, "{{0}}" becomes "{0}" in the interpolated string and
                // then receives batchId.
                var errorMessageFormat = $"Unable to upload fulfilled tasks for batch {{0}}.\n" + _translatorService.GetText("UnableToUploadFulfilledTasks");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = $"Unable to upload fulfilled tasks for batch {{0}}.\n" + _translatorService.GetText("UnableToUploadFulfilledTasks");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId),
                    errorMessage
                );
            }


            try
            {
                var parsedResult = await result.Content.ReadAsJsonAsync<GroupUploadOperationV2ResultDto>();

                return parsedResult;
            }
            catch (Exception ex)
            {
                var errorMessageFormat = $"Unable to parse GroupUploadOperationResultV2 for batch {{0}}.\n" + _translatorService.GetText("UnableToParseGroupUploadOperationResultV2Dto");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId),
                    ex
                );
            }
        }


        /// <summary>
        /// Posts the dictionary of batch ids as is with PostGzipAsync; only exceptions thrown while
        /// sending are wrapped, and the returned response is not read.
        /// </summary>
        public async Task PostRecalculateCountOfTasksTrigger(Dictionary<Guid, HashSet<Guid>> batchIds, CancellationToken cancellationToken)
        {
            var uri = AuditorBatchControllerRoutes.GetUriForRecalculateCountOfTaksTrigger();

            try
            {
                var result = await GetOrCreateAppHttpClient()
                    .PostGzipAsync
                    (
                        uri,
                        batchIds
                    );
            }
            catch (Exception ex)
            {
                // The template has no arguments to fill, so string.Format only passes the combined
                // English and translated text through.
                var errorMessageFormat = $"Unable to run the recalculate count of tasks.\n" + _translatorService.GetText("UnableToRecalculateCountOfTask");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat),
                    ex
                );
            }
        }

        /// <summary>
        /// Sends a work request and returns the batches the server assigned; every failure message
        /// names the active user id.
        /// </summary>
        public async Task<AssignRequestedBatchesResultDto> PostWorkRequestAndGetAssignedBatchesAsync(RequestedBatchDto requestedBatch, CancellationToken cancellationToken)
        {
            if (requestedBatch == null) throw new ArgumentNullException(nameof(requestedBatch));

            var uri = AuditorBatchControllerRoutes.GetUriForRequestingBatchAssignmemnt();

            HttpResponseMessage result;

            try
            {
                result = await GetOrCreateAppHttpClient()
                    .PostAsync
                    (
                        uri,
                        requestedBatch
                    );
            }
            catch (Exception ex)
            {
                // ActiveUserId is read at the moment of failure, so it reflects the settings at
                // that time rather than when the request started.
                var errorMessageFormat = _translatorService.GetText("UnableToRequestBatchForAssigment");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, _zenbeFenSettings.ActiveUserId),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToRequestBatchForAssigment");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, _zenbeFenSettings.ActiveUserId),
                    errorMessage
                );
            }


            try
            {
                var parsedResult = await result.Content.ReadAsJsonAsync<AssignRequestedBatchesResultDto>();

                return parsedResult;
            }
            catch (Exception ex)
            {
                var errorMessageFormat = $"Unable to parse AssignRequestedBatchesResultDto for user {{0}}.\n" + _translatorService.GetText("UnableToParseAssignRequestedBatchesResultDto");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, _zenbeFenSettings.ActiveUserId),
                    ex
                );
            }
        }

        /// <summary>
        /// Uploads a batch's basic info and local data and returns the server's updated batch
        /// without tasks; a null batchDto throws before any request is made.
        /// </summary>
        public async Task<CollectableAuditorBatchWithoutTasksDto> PostBatchDataAndGetUpdateAsync(Guid projectId, CollectableAuditorBatchBasicInfoAndLocalDataDto batchDto, CancellationToken cancellationToken)
        {
            if (batchDto == null) throw new ArgumentNullException(nameof(batchDto));
            var batchDtoId = batchDto.Id;

            // The route helper fills project and batch only; the auditor is the signed-in user.
            var uri = AuditorBatchControllerRoutes.GetUriForUploadBatch(projectId, batchDto.Id)
                .Replace("{auditorId}", _zenbeFenSettings.ActiveUserId);
            HttpResponseMessage result;

            try
            {
                result = await GetOrCreateAppHttpClient()
                    .PostAsync
                    (
                        uri,
                        batchDto
                    );
            }
            catch (Exception ex)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToUploadBatch");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchDto.Id),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToUploadBatch");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchDto.Id),
                    errorMessage
                );
            }

            try
            {
                var updatedBatch = await result.Content.ReadAsJsonAsync<CollectableAuditorBatchWithoutTasksDto>();

                return updatedBatch;
            }
            catch (Exception ex)
            {
                // This message has no placeholder and is passed unformatted, so it does not name
                // the batch.
                var errorMessage = _translatorService.GetText("UnableToParseDownloadedBatch");
                throw new InvalidDomainOperationException
                (
                    errorMessage,
                    ex
                );
            }
        }

        /// <summary>
        /// Follows the standard dispose pattern: the client is disposed only when disposing is
        /// true, and the null-conditional call does nothing if no request was ever made.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
#pragma warning disable CS0618 // Type or member is obsolete
                _appHttpClientInternal?.Dispose();
#pragma warning restore CS0618 // Type or member is obsolete
            }
        }

        /// <summary>
        /// Calls Dispose(true); the instance must not be used afterwards, because
        /// GetOrCreateAppHttpClient would hand out the disposed client still stored in the field.
        /// </summary>
        public void Dispose() => Dispose(true);

        /// <summary>
        /// Tells the server that a batch download finished by posting to a route built from the
        /// three ids with no request body. Success returns nothing and the response body is not
        /// read.
        /// </summary>
        public async Task ConfirmBatchDownloaded(Guid projectId, Guid auditorId, Guid batchId, CancellationToken cancellationToken)
        {
            var uri = AuditorBatchControllerRoutes.GetUriPartForConfirmBatchDownloadedRouteTemplate(projectId, auditorId, batchId);
            HttpResponseMessage result;
            try
            {
                result = await GetOrCreateAppHttpClient().PostAsync(uri);
            }
            catch (Exception ex)
            {
                // The translated template receives batchId as {0} and auditorId as {1} on both
                // failure paths.
                var errorMessageFormat = _translatorService.GetText("UnableToConfirmSuccessfullDownload");
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId, auditorId),
                    ex
                );
            }

            if (!result.IsSuccessStatusCode)
            {
                var errorMessageFormat = _translatorService.GetText("UnableToConfirmSuccessfullDownload");
                var errorMessage = await result.CheckLogAndReturnErrorMessage();
                throw new InvalidDomainOperationException
                (
                    string.Format(errorMessageFormat, batchId, auditorId),
                    errorMessage
                );
            }
        }
    }
}
