/*
 * Runs a device's two-way synchronization with the auditor-batch server.
 * SynchronizeDataAndPicturesForUserAsync first identifies or clears stale local batches and
 * ensures a local index. It then posts locally changed tasks and batches, triggers a server-side
 * task-count recalculation, and uploads pending pictures to Azure blob storage through a SAS URI.
 * Last, it downloads newer batches and tasks, but only when the task and batch uploads reported no
 * errors. A flag guarded by an AsyncLock lets only one synchronization run at a time, and
 * IsSynchronizingData exposes it. Each step reports through the caller's appendLog and
 * updateProgressMessage delegates and mostly turns failures into error counts; separate public
 * methods check server time, upload the collected log and request new batch assignments.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using mikonboard.shared.xapps;
using Nito.AsyncEx;

namespace ZenbeFen.Services;

/// <summary>
/// Apart from the injected services, the instance holds only the sync flag, its lock and the
/// last-sync time, so callers see each other's running sync only when they share one instance.
/// </summary>
public class SynchronizationService:ISynchronizationService
{
    /// <summary>
    /// Set to true by the locked check-and-set at the start of
    /// SynchronizeDataAndPicturesForUserAsync and reset in its finally block; IsSynchronizingData
    /// reads it under _asyncLock.
    /// </summary>
    private bool _isSynchronizingData = false;
    
    private readonly IAuditorBatchesHttpClient _httpClient;
    private readonly ILocalAuditorBatchRepository _localAuditorBatchRepository;
    private readonly ILocalMediaStorage _localMediaStorage;
    /// <summary>
    /// Supplies the active username and user id, plus the group sizes used to batch task uploads.
    /// </summary>
    private readonly IZenbeFenSettings _zenbeFenSettings;
    /// <summary>
    /// Queried before the log upload, before picture upload starts and again for each picture
    /// batch, so a connection change during a run affects the later batches.
    /// </summary>
    private readonly INetworkConnectionInformation _networkConnectionInformation;
    /// <summary>
    /// Resolves message keys to localized text; several of these texts are format strings filled
    /// later by string.Format.
    /// </summary>
    private readonly mikonboard.shared.xapps.ITranslatorService _translatorService;

    /// <summary>
    /// Builds the Azure blob upload context from a SAS URI; both the picture upload and the log
    /// upload use it.
    /// </summary>
    private readonly IAzureStorageUploadOperationFactory _azureStorageUploadOperationFactory;
    
    public SynchronizationService(
        IAuditorBatchesHttpClient httpClient, 
        ILocalAuditorBatchRepository localAuditorBatchRepository, 
        ILocalMediaStorage localMediaStorage, 
        IZenbeFenSettings zenbeFenSettings, 
        mikonboard.shared.xapps.ITranslatorService translatorService,
        IAzureStorageUploadOperationFactory azureStorageUploadOperationFactory, 
        INetworkConnectionInformation networkConnectionInformation)
    {
        _httpClient = httpClient;
        _localAuditorBatchRepository = localAuditorBatchRepository;
        _localMediaStorage = localMediaStorage;
        _zenbeFenSettings = zenbeFenSettings;
        _translatorService = translatorService;
        _azureStorageUploadOperationFactory = azureStorageUploadOperationFactory;
        _networkConnectionInformation = networkConnectionInformation;
    }

    public bool IsSynchronizingData
    {
        get
        {
            // Takes the same AsyncLock synchronously, so a read waits for any check-and-set in
            // progress; that lock is held only for the check-and-set, never for the long-running
            // sync steps.
            using (_asyncLock.Lock())
            {
                return _isSynchronizingData;
            }
        }
    }
    /// <summary>
    /// Set in the finally block of SynchronizeDataAndPicturesForUserAsync, so it records when the
    /// last attempt ended, whether it succeeded, had errors or threw; null until the first run
    /// ends.
    /// </summary>
    public DateTimeOffset? LastSynchronizationOfData { get; private set; } = null;
    
    /// <summary>
    /// Checks server time, user claims and get upload log URI (from the user basic info).
    /// </summary>
    /// <param name="cancellationToken">Cancellation token to use when doing network operations</param>
    /// <returns>Result containing  UploadLogSasUri if everything is OK, ErrorDialogMessage with ErrorHeadlineMessage  is filled in when there is an issue with server time or user claim.</returns>
    public async Task<CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult> CheckTimeAndApplicationVersionForUserAsync(CancellationToken cancellationToken = default)
    {
        // Every failure path returns a result with both messages filled in instead of throwing, so
        // callers test ErrorDialogMessage; only the success path sets UploadLogSasUri.
        try
        {
            var basicInfo = await _httpClient.GetUploadDataBasicInfoDtoForUser(cancellationToken);

            var currentTime = DateTimeOffset.Now;
            // Only a server clock ahead of the device by more than ten minutes is rejected. Server
            // 12:15 and device 12:00 give 15 minutes, which is over 10, so an error is returned; a
            // device ahead of the server gives a negative span and passes.
            if (basicInfo.CurrentServerTime - currentTime > TimeSpan.FromMinutes(10))
            {
                // The dialog text is used as a format string that receives the device time and
                // then the server time as its two arguments.
                var errorDialogMessageFormat = _translatorService.GetText("ClockOnThisDeviceWasMoved");
                var errorHeadlineMessageFormat = _translatorService.GetText("IncorrectDeviceTime");
                
                return new CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult()
                {
                    ErrorDialogMessage = string.Format(errorDialogMessageFormat, currentTime, basicInfo.CurrentServerTime),
                    ErrorHeadlineMessage = errorHeadlineMessageFormat
                };
            }

            // If the list is null, null > 0 is false, so a missing list counts as no unclaimed
            // batches; any assigned batch without a claim returns the re-login messages and no SAS
            // URI.
            if (basicInfo.AssignedBatchesWithoutAssociatedClaim?.Count > 0)
            {
                var errorDialogMessageFormat = _translatorService.GetText("HaveAccessToNewProject");
                var errorHeadlineMessageFormat = _translatorService.GetText("ReloginNeeded");
                return new CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult()
                {
                    ErrorDialogMessage = errorDialogMessageFormat,
                    ErrorHeadlineMessage = errorHeadlineMessageFormat
                };
            }

            
            return new CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult()
            {
                UploadLogSasUri = basicInfo.UploadLogSasUri
            };
        }
        catch (InvalidDomainOperationException ex)
        {
            // The exception message serves both as the headline and as the format string that
            // receives TechnicalDetails.
            return new CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult()
            {
                ErrorDialogMessage = string.Format(ex.Message, ex.TechnicalDetails),
                ErrorHeadlineMessage = ex.Message,
            };
        }
        catch (Exception e)
        {
            // Any other exception yields the generic unable-to-connect texts, with the full
            // message and stack trace formatted into the dialog text.
            var errorDialogMessageFormat = _translatorService.GetText("UnableToVerifyServerTimeDetails");
            var errorHeadlineMessageFormat = _translatorService.GetText("UnableToConnect");
            
            return new CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult()
            {
                ErrorDialogMessage =string.Format(errorDialogMessageFormat, e.GetFullMessageWithStackTrace()),
                ErrorHeadlineMessage = errorHeadlineMessageFormat,
            };
        }
    }


    /// <summary>
    /// Guards only _isSynchronizingData. Nito's AsyncLock is not reentrant, so code that holds it
    /// must not read IsSynchronizingData.
    /// </summary>
    private readonly AsyncLock _asyncLock = new();

    /// <summary>
    /// Clear stale data, update local indexes, upload locally changed tasks, batches and pictures and download updated batches and tasks
    /// </summary>
    /// <param name="forceFullDownloadAndOverwrite">Force re-download of all batches</param>
    /// <param name="tryToUploadPicturesOver3G">Try to upload over 3G for batches where UploadImageVia3G is set </param>
    /// <param name="clearStaleData">Delete stale data instead of only identifying it</param>
    /// <param name="appendLog">Log delegate</param>
    /// <param name="updateProgressMessage">Download progress message delegate</param>
    /// <param name="cancellationToken">Cancellation token used to cancel the process</param>
    /// <returns>Numbers of uploaded and remaining pictures together with data and picture errors</returns>
    public async Task<SynchronizeDataForUserResult> SynchronizeDataAndPicturesForUserAsync(
        bool forceFullDownloadAndOverwrite,
        bool tryToUploadPicturesOver3G,
        bool clearStaleData,
        Action<string> appendLog,
        Action<string> updateProgressMessage,
        CancellationToken cancellationToken = default)
    {
        // Fetched before the lock so the localized text is ready for the exception thrown when
        // another sync is already running.
        var  messageText = _translatorService.GetText("SynchronizeDataInProgress");
        
        
        // The check and the set happen under one lock, so two concurrent callers cannot both
        // start; the second one gets InvalidOperationException. The lock is released before any
        // sync work begins.
        using (await _asyncLock.LockAsync())
        {
            if (_isSynchronizingData)
                throw new InvalidOperationException(messageText);
            _isSynchronizingData = true;
        }

        // Counts data errors from the task and batch uploads and later from the download; picture
        // errors are kept apart in the picture result.
        var errors = 0;
        var result = new SynchronizeDataForUserResult();

        // One stopwatch is reused and restarted between phases, so each analytics event reports a
        // duration bucket instead of raw milliseconds.
        var sw =  System.Diagnostics.Stopwatch.StartNew();
        try
        {
            // Does not throw: its failures are logged and swallowed inside.
            await IdentifyAndClearStaleData(clearStaleData, appendLog, updateProgressMessage, cancellationToken);
            
             string durationSlotValue;
                // Buckets are tested from largest to smallest, so the first match wins: 75 000 ms
                // fails > 300 000, passes > 60 000 and reports "> 60 sec".
                if (sw.ElapsedMilliseconds > 300 * 1000)
                    durationSlotValue = "> 5 min";
                else if (sw.ElapsedMilliseconds > 60 * 1000)
                    durationSlotValue = "> 60 sec";
                else if (sw.ElapsedMilliseconds > 10 * 1000)
                    durationSlotValue = "> 10 sec";
                else if (sw.ElapsedMilliseconds > 1 * 1000)
                    durationSlotValue = "> 1 sec";
                else if (sw.ElapsedMilliseconds > 500)
                    durationSlotValue = "> 500 ms";
                else if (sw.ElapsedMilliseconds > 100)
                    durationSlotValue = "> 100 ms";
                else
                    durationSlotValue = "<= 100 ms";
                
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("SynchronizationService : SynchronizeDataAndPicturesForUserAsync - ClearStaleData", new Dictionary<string, string>()
                {
                    {"duration slot", durationSlotValue}
                });
                // Restarted so that the next bucket measures only the index update.
                sw.Restart();
            
            
            // Also swallows its own failures, so the sync always reaches the uploads after it.
            await UpdateIndexesIfNeeded(appendLog, updateProgressMessage, cancellationToken);

                                      
                                         // These buckets run from 30 ms to 1 sec: 420 ms fails >
                                         // 1000 and > 500, passes > 300 and reports "> 300 ms".
                                         if (sw.ElapsedMilliseconds > 1 * 1000)
                    durationSlotValue = "> 1 sec";
                 else if (sw.ElapsedMilliseconds > 500)
                    durationSlotValue = "> 500 ms";
                 else if (sw.ElapsedMilliseconds > 300)
                    durationSlotValue = "> 300 ms";
                 else if (sw.ElapsedMilliseconds > 100)
                    durationSlotValue = "> 100 ms";
                 else if (sw.ElapsedMilliseconds > 50)
                    durationSlotValue = "> 50 ms";
                 else if (sw.ElapsedMilliseconds > 30)
                    durationSlotValue = "> 30 ms";
                 else
                     durationSlotValue = "<= 30 ms";
                
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("SynchronizationService : SynchronizeDataAndPicturesForUserAsync - UpdateIndexesIfNeeded", new Dictionary<string, string>()
                {
                    {"duration slot", durationSlotValue}
                });
                
            // An exception while reading local batch info escapes this call and ends the sync
            // through the finally block. The returned map groups every local batch id by project
            // id.
            var (tasksErrorCount, tasksBatchIds)  = await UploadChangedTasks(appendLog, updateProgressMessage, cancellationToken);
            errors += tasksErrorCount;

            var batchIds = tasksBatchIds;
            // Runs after the task upload. Its map groups only the batches that had local changes,
            // and its error count adds to the same total.
            var (locallyChangedBatchesErrorCount, locallyChangedBatchesIds) = await UploadLocallyChangedBatches(appendLog, updateProgressMessage, cancellationToken);
            tasksBatchIds = locallyChangedBatchesIds;
            errors += locallyChangedBatchesErrorCount;
            batchIds.Union(tasksBatchIds);
            
            // Has no error handling of its own, so a failure here propagates out of this method
            // after the finally block runs, and the picture upload and the download are skipped.
            await TriggerTasksCountRecalculation(appendLog, updateProgressMessage, batchIds, cancellationToken);
            
            // Runs whatever the data error count is and does not throw; its error count stays in
            // the picture result and is not added to errors.
            var uploadAllPicturesResult= await UploadAllPictures(tryToUploadPicturesOver3G, appendLog, updateProgressMessage, cancellationToken);

            
            // The download replaces local batches and tasks, so it runs only when the task and
            // batch uploads had no errors; downloaded data is then not written over local changes
            // that failed to upload in this run.
            if (errors == 0)
            {
                sw.Restart();
                // Adds download failures to the same data error count that is reported as
                // DataSyncErrors.
                errors += await DownloadAndUpdateBatchesAndTasks(forceFullDownloadAndOverwrite, appendLog, updateProgressMessage, cancellationToken);
                
                 // Hour-scale buckets: 20 minutes fails > 2 h and > 1 h, passes > 15 min and
                 // reports "> 15 min".
                 if (sw.ElapsedMilliseconds > 2 * 3600 * 1000)
                    durationSlotValue = "> 2 h";
                 else if (sw.ElapsedMilliseconds > 3600 * 1000)
                    durationSlotValue = "> 1 h";
                 else if (sw.ElapsedMilliseconds > 15 * 60 * 1000)
                     durationSlotValue = "> 15 min";
                 else if (sw.ElapsedMilliseconds > 5 * 60 * 1000)
                    durationSlotValue = "> 5 min";
                 else if (sw.ElapsedMilliseconds > 60 * 1000)
                    durationSlotValue = "> 1 min";
                 else
                     durationSlotValue = "<= 1 min";
                // This event carries the total data error count after the download as well as the
                // duration bucket.
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("SynchronizationService : DownloadAndUpdateBatchesAndTasks -  DownloadAndUpdate Done",
                    new Dictionary<string, string>()
                    {
                        {"errors", errors.ToString()}, {"duration slot", durationSlotValue}
                    });
            }

            // Only reached when no step threw; on an exception the caller gets the exception, not
            // a partial result.
            result.NumberOfPicturesUploaded = uploadAllPicturesResult.NumberOfPicturesUploaded;
            result.NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet = uploadAllPicturesResult.NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet;
            result.DataSyncErrors = errors;
            result.PictureUploadErrors = uploadAllPicturesResult.Errors;
            result.UnableDeleteOldImages = uploadAllPicturesResult.UnableDeleteOldImages;
        }
        finally
        {
            // Reset in finally so that an exception in any step still lets the next sync start.
            _isSynchronizingData = false;
            LastSynchronizationOfData = DateTimeOffset.Now;
            var durationSlotValue = "unknown";
            // The stopwatch here measures time since its most recent Restart.
            if (sw.ElapsedMilliseconds > 3 * 3600 * 1000)
                durationSlotValue = "> 3 h";
            else if (sw.ElapsedMilliseconds > 2 * 3600 * 1000)
                durationSlotValue = "> 2 h";
            else if (sw.ElapsedMilliseconds > 3600 * 1000)
                durationSlotValue = "> 1 h";
            else if (sw.ElapsedMilliseconds > 15 * 60 * 1000)
                durationSlotValue = "> 15 min";
            else if (sw.ElapsedMilliseconds > 5 * 60 * 1000)
                durationSlotValue = "> 5 min";
            else
                durationSlotValue = "<= 5 min";
            
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("SynchronizationService : SynchronizeDataAndPicturesForUserAsync - Synchronization Done",
                new Dictionary<string, string>()
                {
                    {"duration slot", durationSlotValue}
                });
        }

        return result;
    }
    
    /// <summary>
    /// Lists stale batches and, only when deleteData is true, clears each one and logs the
    /// repository's result as JSON; otherwise it only logs them. Any exception, including the one
    /// foreach raises on a null list, is logged and swallowed so the sync continues.
    /// </summary>
    private async Task IdentifyAndClearStaleData(  
        bool deleteData,
        Action<string> appendLog,
        Action<string> updateProgressMessage,
        CancellationToken cancellationToken)
    {
        updateProgressMessage("Clear stale data");
        appendLog($"Clear stale data - deleteData = {deleteData}");

        // The prefix tells the log whether batches were deleted or only identified.
        string clearStaleDataPrefix = deleteData ? "Clear stale data " : "Identify stale data" ;
        try
        {
            var staleBatches = await _localAuditorBatchRepository.GetStaleUploadedDataBatchesAsync(cancellationToken);
            // The null-conditional Count logs an empty value for a null list before the foreach
            // below throws into the catch.
            appendLog($"{clearStaleDataPrefix} - Number of stale batches {staleBatches?.Count}");
            
            foreach (var staleBatch in staleBatches)
            {
                var staleBatchName = staleBatch.GetFriendlyName();
                appendLog($"{clearStaleDataPrefix} for batch: {staleBatch.Id} - {staleBatchName}");
                
                if (deleteData)
                { 
                    var result = await _localAuditorBatchRepository.ClearStaleBatchDataAsync(staleBatch.Id, cancellationToken);
                    appendLog(Newtonsoft.Json.JsonConvert.SerializeObject(result) ?? "");
                }
            }
        }
        catch (Exception exc)
        {
            appendLog("Clear stale data failed: " + exc.GetFullMessage());
        }
        
        
    }
    /// <summary>
    /// Asks the repository to create the BatchId index and logs its return value; whether anything
    /// is created is left to the repository. Failures are logged and swallowed.
    /// </summary>
    private async Task UpdateIndexesIfNeeded(Action<string> appendLog,
        Action<string> updateProgressMessage,
        CancellationToken cancellationToken)
    {
        updateProgressMessage("Updating local indexes");
        appendLog("Updating local index for BatchId");
        
        try
        {
                        var retVal  = await _localAuditorBatchRepository.CreateBatchIdIndexAsync(cancellationToken);
            appendLog($"CreateBatchIdIndexAsync returned {retVal}");
        }
        catch (Exception exc)
        {
            appendLog("Creating Index failed: " + exc.GetFullMessage());
        }
    }
    
    /// <summary>
    /// Returns false without uploading when there is no connection or when any step throws. getLog
    /// is called only after the connection check, so the log text is not built when offline.
    /// </summary>
    public async Task<bool> TryToUploadLog(string uploadLogSasUri, Func<string?> getLog, Action<string> appendLog, Action<string> updateProgressMessage, string version, string buildMode, CancellationToken cancellationToken)
    {
        updateProgressMessage("Uploading log");
        appendLog("Uploading synchronization log");
        
        if (_networkConnectionInformation.GetCurrentConnectionType() == NetworkConnectionType.NoConnection)
        {
            appendLog("No internet connection");
            return false;
        }

        try
        {
            // Parsed first so that a malformed URI throws into the catch and the method returns
            // false.
            var sasUri = new Uri(uploadLogSasUri);
            var loggedSasUri = new UriBuilder(uploadLogSasUri);
            // The sig query value is replaced before logging so the SAS signature is not written
            // to the log: "?sv=1&sig=abc&se=2" becomes "?sv=1&sig=[REMOVED]&se=2". Only the query
            // part is logged.
            if (!string.IsNullOrEmpty(loggedSasUri.Query))
            {
                var regex = "sig=([^&]*)";
                var replacedSasUri = System.Text.RegularExpressions.Regex.Replace(loggedSasUri.Query, regex, "sig=[REMOVED]");
                appendLog("Used SasURI : " + replacedSasUri);
            }
            
            var random = new Random();
            // Splitting on invalid file-name characters and rejoining with "_" makes each part
            // usable in a file name: user "a/b" becomes "a_b", and a null username becomes
            // "unknown".
            var usernameAsPartOfFileName = string.Join("_", (_zenbeFenSettings.ActiveUsername ?? "unknown").Split(Path.GetInvalidFileNameChars()));
            // Colons and dots are turned into dashes first: version "1.2:3" becomes "1-2-3".
            var versionAsPartOfFileName = string.Join("_", (version.Replace(":","-").Replace(".","-") ?? "unknown-version").Split(Path.GetInvalidFileNameChars()));
            var buildVersionAsPartOfFileName = string.Join("_", (buildMode ?? "unknown-mode").Split(Path.GetInvalidFileNameChars()));
            // Name pattern is Upload-user-version-mode-timestamp-random.log; the random integer
            // keeps apart logs uploaded within the same second.
            var fileName =
                $"Upload-{usernameAsPartOfFileName}-{versionAsPartOfFileName}-{buildVersionAsPartOfFileName}-{DateTime.Now:yyyyMMddThhmmss}-{random.Next()}.log";

            var log = getLog();
            // A null log uploads the text "Empty log" encoded as UTF-8.
            using var inputStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(log ?? "Empty log"));
            appendLog("Uploading output stream");
            var azureUploadOperationContext = _azureStorageUploadOperationFactory.CreateNewFromSasUri(sasUri);
            await azureUploadOperationContext.UploadFromStream(fileName, inputStream);
            return true;
        }
        catch (Exception e)
        {
            updateProgressMessage("Unable to upload log");
            appendLog("Upload log failed : " + e.GetFullMessageWithStackTrace());
            return false;
        }
    }
        /// <summary>
        /// Mutable counters for one UploadAllPictures call. Setters are private, so callers change
        /// them only through the methods below, and every counter starts at zero or false.
        /// </summary>
        public class UploadAllPicturesResult
        {
            public int NumberOfPicturesUploaded { get; private set; } = 0;
            public int NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet { get; private set; } = 0;
            public int Errors { get; private set; } = 0;
            public bool UnableDeleteOldImages { get; private set; } = false;
            

            public void AddToNumberOfPicturesUploaded()
            {
                NumberOfPicturesUploaded++;
            }
            
            /// <summary>
            /// Adds pictures left pending: either a whole batch skipped because of the connection,
            /// or a single file that failed.
            /// </summary>
            public void AddToNumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet(int numberOfPictures)
            {
                NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet += numberOfPictures;
            }
            
            public void AddError()
            {
                Errors++;
            }
            
            /// <summary>
            /// One-way flag, set when the cleanup of old media files throws.
            /// </summary>
            public void SetUnableDeleteOldImages()
            {
                UnableDeleteOldImages = true;
            }
        }
        
    /// <summary>
    /// Walks the pending-upload folders, whose names are batch ids, uploads each file through one
    /// SAS context and moves uploaded files to the backup location. On mobile, a batch uploads only
    /// when both its EnableUploadImagesVia3G and the caller's flag allow it. The outer catch turns
    /// any unexpected exception into one error and returns the counts gathered so far.
    /// </summary>
    public async Task<UploadAllPicturesResult> UploadAllPictures(bool uploadPicturesOver3GForRelevantBatches, Action<string> appendLog,
        Action<string> updateProgressMessage,
        CancellationToken cancellationToken)
        
    {
        var  messageText = _translatorService.GetText("UploadingImages");
        updateProgressMessage(messageText);
        appendLog("Uploading images");
        
        var result = new UploadAllPicturesResult();
        try
        {
            // A null or empty folder list means nothing to upload: it returns zero counts without
            // an error.
            var batchFoldersNames = (await _localMediaStorage.GetBatchFolderNamesFromPendingUploadMediaLocationAsync())?.ToArray();

            if (batchFoldersNames == null || batchFoldersNames.Length == 0)
            {
                appendLog("No images to sync");
                return result;
            }
            

            var messageText2 = _translatorService.GetText("NoConnection");
            // Checked before the upload token is requested. It counts one error but no remaining
            // pictures, because nothing has been counted yet.
            if (_networkConnectionInformation.GetCurrentConnectionType() ==  NetworkConnectionType.NoConnection)
            {
                updateProgressMessage(messageText2);
                result.AddError();
                appendLog("Images can't be synced - no connection");
                return result;
            }
            
            var dto = await _httpClient.GetUploadMediaInfoDto(cancellationToken);
            // Without the upload info there is no SAS URI, so the whole run ends with one error.
            if (dto == null)
            {
                appendLog("Images can't be synced - Unable to obtain token for picture upload");
                result.AddError();
                return result;
            }
            
            var sasUri = new Uri(dto.SasUri);
            var loggedSasUri = new UriBuilder(dto.SasUri);
            if (!string.IsNullOrEmpty(loggedSasUri.Query))
            {
                var regex = "sig=([^&]*)";
                var replacedSasUri = System.Text.RegularExpressions.Regex.Replace(loggedSasUri.Query, regex, "sig=[REMOVED]");
                appendLog("Used SasURI : " + replacedSasUri);
            }
            
            try
            {
                // Cleanup failure only sets the flag and logs it; uploads continue.
                _localMediaStorage.DeleteOLdMediaFiles(appendLog);
            }
            catch (Exception e)
            {
                result.SetUnableDeleteOldImages();
                var logMessage = "Failed to delete old media file. " + e.GetFullMessageWithStackTrace();
                updateProgressMessage("Failed: Unable to delete old media file.");
                appendLog(logMessage);
            }

            // One upload context is shared by all batches and files of this run.
            var azureUploadOperationContext = _azureStorageUploadOperationFactory.CreateNewFromSasUri(sasUri);

            // Keyed by batch Id; duplicate Ids make ToDictionary throw, which the outer catch
            // turns into one error that ends all uploads.
            var batchBasicInfoDictionary = (await _localAuditorBatchRepository.GetBasicInfoForAllBatchesAsync(cancellationToken)).ToDictionary(a => a.Id);

            for (var i = 0; i < batchFoldersNames.Length; i++)
            {
                var  messageText4 = _translatorService.GetText("TestingIfUpload");
                var batchIdStr = batchFoldersNames[i];
                // A folder whose name is not a Guid is logged and skipped: its files are neither
                // uploaded nor counted as remaining.
                var isGuid = Guid.TryParse(batchIdStr, out var batchId);
                if (!isGuid)
                {
                    appendLog("Ignoring images for " + batchIdStr + " - batchId is not a guid");
                    continue;
                }  
                updateProgressMessage(string.Format(messageText4 , batchId));

                // A batch missing from the local info defaults to no upload over mobile.
                bool canUploadOver3G = false;
                if (batchBasicInfoDictionary.TryGetValue(batchId, out var batchBasicInfoAndLocalDataDto))
                {
                    if (batchBasicInfoAndLocalDataDto.EnableUploadImagesVia3G)
                    {
                        canUploadOver3G = true;
                    }
                }
                appendLog($"Uploading images for {batchId} - canUploadOver3G = {canUploadOver3G}");

                var messageText5 = _translatorService.GetText("ConnectionLost");
                var filesToUpload = await _localMediaStorage.GetMediaFullPathsFromPendingUploadMediaLocationAsync(batchIdStr);
                var countOfImages = filesToUpload.Count;
                // Read again for every batch, so losing the connection affects only the batches
                // after that point.
                var networkConnectionType = _networkConnectionInformation.GetCurrentConnectionType();
                // Case order matters: the two guarded MobileOrOtherSlower cases must come before
                // the unguarded one, which is reached only when both the batch setting and the
                // caller flag allow mobile. For example, if the batch allows mobile but the caller
                // passed false, the first guard fails and the second matches, so the pictures
                // count as remaining without an error.
                switch (networkConnectionType)
                {
                    // No connection counts the batch's pictures as remaining plus one error, then
                    // moves on to the next batch.
                    case NetworkConnectionType.NoConnection:
                        updateProgressMessage(string.Format(messageText5, batchId));
                        appendLog("Connection lost");
                        result.AddToNumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet(countOfImages);
                        result.AddError();
                        continue;
                    case NetworkConnectionType.MobileOrOtherSlower when !canUploadOver3G:
                        appendLog($"MobileOrOtherSlower Connection detected - no image upload for {batchId}");
                        result.AddToNumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet(countOfImages);
                        continue;
                    case NetworkConnectionType.MobileOrOtherSlower when !uploadPicturesOver3GForRelevantBatches:
                        appendLog($"uploadPicturesOver3GForRelevantBatches = false ->  - no image upload for {batchId}");
                        result.AddToNumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet(countOfImages);
                        continue;
                    case NetworkConnectionType.MobileOrOtherSlower:
                    case NetworkConnectionType.WifiOrEthernet:
                        break;
                    // An unknown connection type returns at once, so the pictures of later batches
                    // are neither tried nor counted.
                    default:
                        appendLog($"Unknown connection status {networkConnectionType}, unable to upload images for batch {batchId}");
                        result.AddError();
                        result.AddToNumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet(countOfImages);
                        return result;
                }

                // Each file is handled separately, so one failed file does not stop the rest of
                // the batch.
                foreach (var fileToUpload in filesToUpload)
                {
                    try
                    {
                        updateProgressMessage("Upload " + fileToUpload);
                        await azureUploadOperationContext.UploadFileAsync(fileToUpload);
                        var translatedMessageFormat = _translatorService.GetText("SuccessfullyUploaded");
                      
                        // The move happens only after the upload call returns, so a file whose
                        // upload throws stays in the pending location. An exception in either step
                        // counts that file as remaining and as one error.
                        await _localMediaStorage.MoveToBackupMediaLocation(fileToUpload);
                        
                        updateProgressMessage(string.Format(translatedMessageFormat, fileToUpload));
                        appendLog("Ok : " + fileToUpload);
                        result.AddToNumberOfPicturesUploaded();
                    }
                    catch (Exception e)
                    {
                        result.AddToNumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet(1);
                        result.AddError();
                        var logMessage = "Failed to upload " + fileToUpload + ". " + e.GetFullMessageWithStackTrace();
                        updateProgressMessage("Failed: " + fileToUpload);
                        appendLog(logMessage);
                    }
                }
                // Removes the batch folder once every file in it has been moved out.
                await _localMediaStorage.DeleteBatchMediaFolderIfEmpty(batchIdStr);
            }
        }
        catch (Exception e)
        {
            result.AddError();
            appendLog("FAILED: Unexpected error when attempting to upload media files - " + e.GetFullMessageWithStackTrace());
        }

        return result;
    }

    /// <summary>
    /// Fetches the server's active batches. For each one, it replaces the local batch when the
    /// server copy is newer, confirms the first download, then replaces the tasks changed after the
    /// latest local timestamp. Each batch has its own try, so a failure adds one error and the loop
    /// moves on; a failure listing the batches adds one error. Returns the error count.
    /// </summary>
    private async Task<int> DownloadAndUpdateBatchesAndTasks(
        bool forceOverwrite,
        Action<string> appendLog,
        Action<string> updateProgressMessage,
        CancellationToken cancellationToken)
        
    
    {
        var  messageFormat = _translatorService.GetText("DownloadingUpdatedData");
        var errors = 0;
        updateProgressMessage(messageFormat);
        
        var username = _zenbeFenSettings.ActiveUsername;
        var userId = _zenbeFenSettings.ActiveUserId;
        
        try
        {
            // Cancellation is tested only once here; later steps rely on the token passed into
            // each call.
            if (cancellationToken.IsCancellationRequested)
                return errors;
            var activeBatches = (await _httpClient.GetActiveBatchesBasicInfoAsync(cancellationToken)).ToList();

            for (var batchIndex = 0; batchIndex < activeBatches.Count; batchIndex++)
            {
                var remoteActiveBatch = activeBatches[batchIndex];

                // A batch with no assigned auditor is logged and skipped without counting an
                // error.
                if (!remoteActiveBatch.AssignedAuditorId.HasValue)
                {
                    appendLog($"Unable to process  batch {remoteActiveBatch.Id} - there is no associated auditor with this batch.");
                    continue;
                }
                var auditorId = remoteActiveBatch.AssignedAuditorId.Value;

                appendLog($"Checking batch {remoteActiveBatch.Id}.");
                try
                {
                    var localBatchBasicInfo =
                        await _localAuditorBatchRepository.GetCollectableAuditorBatchBasicInfoDtoOrDefaultAsync(remoteActiveBatch.Id, cancellationToken);

                    // Runs before the timestamp comparison, so the association is ensured even
                    // when nothing is downloaded.
                    await _localAuditorBatchRepository.EnsureBatchAssociatedWithUserAsync(remoteActiveBatch.Id, userId, cancellationToken);
                    
                    // Null timestamps count as MinValue. A missing local batch, or local null with
                    // remote 10:00, triggers a download; if both are null, MinValue < MinValue is
                    // false and the batch record is not downloaded.
                    if (localBatchBasicInfo == null ||
                        (localBatchBasicInfo.ServerLastGeneratedOrUpdatedAt ?? DateTimeOffset.MinValue) <
                        (remoteActiveBatch.ServerLastGeneratedOrUpdatedAt ?? DateTimeOffset.MinValue))
                    {
                        // The percentage is batchIndex over Count, shown with the P format: index
                        // 3 of 12 gives 0.25, about "25.00 %" depending on culture. The loop runs
                        // only when Count > 0, so there is no division by zero.
                        updateProgressMessage($"Downloading batch {batchIndex} / {activeBatches.Count} ( {(((double)batchIndex) / activeBatches.Count):P})");
                        appendLog($"Downloading batch {remoteActiveBatch.Id} / Basket name: {remoteActiveBatch.BasketName}.");
                        var batchDto = await _httpClient.GetBatchWithoutTasksAsync(
                            remoteActiveBatch.ProjectId,
                            auditorId,
                            remoteActiveBatch.Id,
                            cancellationToken);
                        // The domain exception is caught by the per-batch catch, so this batch's
                        // confirmation and task download are skipped and the next batch is
                        // processed.
                        if (batchDto == null)
                        {
                            throw new InvalidDomainOperationException(
                                $"Batch {remoteActiveBatch.Id} / Basket name: '{remoteActiveBatch.BasketName}' cannot be found. It was probably deleted during synchronization process.");
                        }

                        appendLog($"Updating batch locally {remoteActiveBatch.Id}.");
                        await _localAuditorBatchRepository.ReplaceBatchAndMarkAsJustUploadedAsync(remoteActiveBatch.Id, batchDto ,
                            cancellationToken);
                        appendLog($"Confirming batch download on server. Batch id: {remoteActiveBatch.Id}.");

                    }

                    // Confirms only when the server reports no first download yet, whether or not
                    // the batch record was replaced in this run.
                    if (!remoteActiveBatch.ServerFirstDownloadedByAuditorAt.HasValue)
                    {
                        await _httpClient.ConfirmBatchDownloaded(
                            remoteActiveBatch.ProjectId,
                            auditorId,
                            remoteActiveBatch.Id,
                            cancellationToken);
                        appendLog($"Confirmed for batch id: {remoteActiveBatch.Id}.");
                    }
                    

                    DateTimeOffset? latestLocalTimestamp;
                    // With forceOverwrite, null is passed in place of the latest local timestamp.
                    if (forceOverwrite)
                    {
                        latestLocalTimestamp = null;
                    }
                    else
                    {
                        latestLocalTimestamp = await _localAuditorBatchRepository.GetLatestTimestampForTaskDefinitionOrDataChangeAsync(remoteActiveBatch.Id, cancellationToken);
                    }
                    updateProgressMessage($"Downloading new or updated tasks for batch  {batchIndex} / {activeBatches.Count} ( {(((double)batchIndex) / activeBatches.Count):P}) ");
                    var tasksChangesAfter = (await _httpClient.GetTasksWithTimestampChangeAfter(
                        remoteActiveBatch.ProjectId,
                        auditorId,
                        remoteActiveBatch.Id,
                        latestLocalTimestamp,
                            cancellationToken))?.ToList();

                    // A null response leaves the local tasks unchanged; an empty list is still
                    // passed to the repository.
                    if (tasksChangesAfter != null)
                    {
                        await _localAuditorBatchRepository.ReplaceTasksAndMarkAsJustUploadedInATransactionAsync(
                            remoteActiveBatch.Id,
                            tasksChangesAfter,
                            cancellationToken);
                    }
                }
                catch (InvalidDomainOperationException e)
                {
                    errors++;
                    appendLog($"FAILED: Downloading and processing data for batch '{remoteActiveBatch.Id}' / '{remoteActiveBatch.BasketName}' to server. - {e.GetMessageWithTechnicalDetails()}");
                }
                catch (Exception e)
                {
                    errors++;
                    appendLog($"UNEXPECTED FAILURE {e.GetType().Name}: Downloading and processing data for batch '{remoteActiveBatch.Id}' / '{remoteActiveBatch.BasketName}' to server. - {e.GetFullMessageWithStackTrace()}");
                }
            }
        }
        catch (InvalidDomainOperationException e)
        {
            // Reached only for failures outside the per-batch try, such as listing the active
            // batches; it adds one error.
            errors++;
            appendLog("FAILED : Downloading list of active batches for auditor " + username + " failed. - " + e.GetMessageWithTechnicalDetails());
        }
        catch (Exception e)
        {
            errors++;
          appendLog($"UNEXPECTED FAILURE {e.GetType().Name}: Downloading list of active batches for auditor {username} failed. - {e.GetFullMessageWithStackTrace()}");
        }
        
        return errors;
    }

    /// <summary>
    /// Upload all batches with raw data changes to the server
    /// </summary>
    /// <param name="appendLog">Log delegate</param>
    /// <param name="updateProgressMessage">Download progress message delegate</param>
    /// <param name="cancellationToken">Cancellation token used to cancel the process</param>
    public async Task<(int ErrorCount, Dictionary<Guid, HashSet<Guid>>)> UploadLocallyChangedBatches(Action<string> appendLog, Action<string> updateProgressMessage, CancellationToken cancellationToken)
    {
        // Posts each locally changed batch and stores the version the server returns, counting a
        // failure per batch. The returned map groups the ids of all changed batches by project id.
        var uploadingDataToServer = "Uploading batch data to server.";
        var errors = 0;
        updateProgressMessage(uploadingDataToServer);
        appendLog(uploadingDataToServer);
        var batchesToUpload = await _localAuditorBatchRepository.GetDataForBatchesLocallyChangedSinceLastUploadAsync(cancellationToken);
        var batchIdsTuples = batchesToUpload.Select(a => (a.ProjectId, a.Id));
        var batchIds = new Dictionary<Guid, HashSet<Guid>>();
        // The map is built before any upload, so it also lists batches that fail or are never
        // posted because of cancellation. Batches A and B in project P and C in project Q give
        // {P:{A,B}, Q:{C}}.
        foreach (var batchIdTuple in batchIdsTuples)
        {
            if (!batchIds.ContainsKey(batchIdTuple.ProjectId))
            {
                batchIds.Add(batchIdTuple.ProjectId, []);
            }
            batchIds[batchIdTuple.ProjectId].Add(batchIdTuple.Id);
        }
        appendLog($"Uploading {batchesToUpload.Count} batches");        
        for (var i = 0; i < batchesToUpload.Count; i++)
        {
            var batchId = batchesToUpload[i].Id;

            try
            {
                // Cancellation returns early with the errors so far and the full map; the
                // remaining batches are not posted.
                if (cancellationToken.IsCancellationRequested)
                {
                    return (errors, batchIds);
                }


                var projectId = batchesToUpload[i].ProjectId;
                appendLog($"PostBatchDataAndGetUpdateAsync p:{projectId}, batchid: {batchId}");
                var updatedBatchDataDto = await _httpClient.PostBatchDataAndGetUpdateAsync(projectId, batchesToUpload[i], cancellationToken);
                string finalBatchLogMessage;
                // A returned batch replaces the local copy; a null response only marks the batch
                // as uploaded.
                if (updatedBatchDataDto != null)
                {
                    appendLog($"Ok - {updatedBatchDataDto.ServerLastGeneratedOrUpdatedAt} / {updatedBatchDataDto.ServerLastGeneratedOrUpdatedBy}");
                    // The thrown InvalidOperationException is caught by the general catch below,
                    // so the error is counted and the local batch is not replaced.
                    if (updatedBatchDataDto.Id != batchId)
                    {
                        throw new InvalidOperationException($"Ids mismatched => updatedBatchDataDto.id != current batchId ({updatedBatchDataDto.Id} != {batchId})");
                    }
                    
                    // Called without the cancellation token, so this local write runs to the end
                    // once the post has succeeded.
                    await _localAuditorBatchRepository.ReplaceBatchAndMarkAsJustUploadedAsync(batchId, updatedBatchDataDto);
                    finalBatchLogMessage = $"OK: Uploaded raw data for batch '{batchId}' to server.";
                }
                else
                {
                    await _localAuditorBatchRepository.MarkBatchAsJustUploadedAsync(batchId);
                    finalBatchLogMessage = $"Warning: Uploaded raw data for batch '{batchId}' to server. - Data was uploaded but the batch no longer exists";
                }
                appendLog(finalBatchLogMessage);
            }
            catch (InvalidDomainOperationException e)
            {
                errors++;
                appendLog($"FAILED: Uploading raw data for batch '{batchId}' to server. - {e.GetMessageWithTechnicalDetails()}");
            }
            catch (Exception e)
            {
                errors++;
                appendLog($"UNEXPECTED FAILURE {e.GetType().Name}: Uploading raw data for batch '{batchId}' to server. - {e.GetFullMessageWithStackTrace()}");
            }
        }

        return (errors, batchIds);
    }

    /// <summary>
    /// Upload all tasks with changes to the server
    /// </summary>
    /// <param name="appendLog">Log delegate</param>
    /// <param name="updateProgressMessage">Download progress message delegate</param>
    /// <param name="cancellationToken">Cancellation token used to cancel the process</param>
    public async Task<(int ErrorCount, Dictionary<Guid, HashSet<Guid>>)> UploadChangedTasks(Action<string> appendLog, Action<string> updateProgressMessage, CancellationToken cancellationToken)
    {
        // Posts, batch by batch, every locally changed task in groups: skipped tasks and completed
        // tasks are sent separately. Per-task server errors and per-section failures add to the
        // returned error count.
        updateProgressMessage("Loading local batch data.");
        var errors = 0;
        appendLog($"GetBasicInfoForAllBatchesAsync");
        // Outside any try, so a failure here escapes to the caller.
        var taskBasicBatchLocalInfo = await _localAuditorBatchRepository.GetBasicInfoForAllBatchesAsync(cancellationToken);
        // Groups every local batch id by project id: batches A and B in project P give {P:{A,B}},
        // whether or not they have changed tasks.
        var batchIds = taskBasicBatchLocalInfo
            .GroupBy(a => a.ProjectId).ToDictionary(a => a.Key, a => new HashSet<Guid>(a.Select(a => a.Id)));
        appendLog($"Number of batches on the device {taskBasicBatchLocalInfo.Count}");
        var numberOfPostedTasks = 0;
        foreach (var batchToProcess in taskBasicBatchLocalInfo)
        {
         
            var batchFriendlyName = batchToProcess.GetFriendlyName();
            appendLog($"GetTasksLocallyChangedSinceLastUploadAsync {batchFriendlyName} - {batchToProcess.Id}");
            updateProgressMessage("Loading tasks for " + batchFriendlyName + " .");
            // Forces a full garbage collection before each batch's tasks are loaded, blocking
            // while it runs.
            GC.Collect();
            
            

            var locallyChangedTasks = await _localAuditorBatchRepository.GetTasksLocallyChangedSinceLastUploadAsync(batchToProcess.Id, cancellationToken);
            appendLog($"GetTasksLocallyChangedSinceLastUploadAsync {batchFriendlyName} - {batchToProcess.Id} : {locallyChangedTasks.Count} tasks");

            // Batches without changed tasks are skipped without any server call.
            if (locallyChangedTasks.Count == 0)
            {
                continue;
            }
            updateProgressMessage($"Preparing upload of {locallyChangedTasks.Count} tasks for {batchFriendlyName} .");

            var skippedTaskGroupCollectionForOneBatch = new List<SkippedTaskDtoGroup>();
            var completedTaskGroupCollectionForOneBatch = new List<CompletedTaskDtoGroup>();

            foreach (var taskDataDto in locallyChangedTasks)
            {
                // Only CF_WasSkipped == true goes to the skipped groups; every other task goes to
                // the completed groups.
                if (taskDataDto.CF_WasSkipped == true)
                {
                    //must be not skipped but unassigned task, we just wanted to have logged work items from quality inspector
                    if (taskDataDto.Id == Guid.Empty)
                    {
                        continue;
                    }
                    var lastSkippedTaskDtoGroup = skippedTaskGroupCollectionForOneBatch.LastOrDefault();

                    // Tasks are appended to the last group; a new group is opened when there is
                    // none yet or when the last group's count is greater than the configured size.
                    if (lastSkippedTaskDtoGroup == null || lastSkippedTaskDtoGroup.SkippedTasks.Count > _zenbeFenSettings.SkippedTaskUploadGroupSize)
                    {
                        lastSkippedTaskDtoGroup = new SkippedTaskDtoGroup();
                        skippedTaskGroupCollectionForOneBatch.Add(lastSkippedTaskDtoGroup);
                    }

                    // The skipped form carries only the task id and the completion and last-update
                    // stamps, not the task data.
                    var skippedTaskDto = new SkippedTaskDto()
                    {
                        TaskId = taskDataDto.Id,
                        CF_CompletedAt = taskDataDto.CF_CompletedAt,
                        CF_CompletedBy = taskDataDto.CF_CompletedBy,
                        CF_LastUpdatedAt = taskDataDto.CF_LastUpdatedAt,
                        CF_LastUpdatedBy = taskDataDto.CF_LastUpdatedBy,
                        CF_CompletedByApplicationVersion = taskDataDto.CF_CompletedByApplicationVersion,
                    };

                    lastSkippedTaskDtoGroup.SkippedTasks.Add(skippedTaskDto);
                }
                else
                {
                    var lastCompletedTaskDtoGroup = completedTaskGroupCollectionForOneBatch.LastOrDefault();
                    if (lastCompletedTaskDtoGroup == null || lastCompletedTaskDtoGroup.CompletedTasks.Count > _zenbeFenSettings.CompletedTaskUploadGroupSize)
                    {
                        lastCompletedTaskDtoGroup = new CompletedTaskDtoGroup();
                        completedTaskGroupCollectionForOneBatch.Add(lastCompletedTaskDtoGroup);
                    }
                    lastCompletedTaskDtoGroup.CompletedTasks.Add(taskDataDto);
                }
            }
            appendLog($"Tasks split done - skippedTaskGroupCollectionForOneBatch = {skippedTaskGroupCollectionForOneBatch.Count},  completedTaskGroupCollectionForOneBatch = {completedTaskGroupCollectionForOneBatch.Count} ");
            var batchId = batchToProcess.Id;
            var projectId = batchToProcess.ProjectId;
            // Checked after the split, so a batch with changed tasks but an empty project id adds
            // one error and skips both uploads.
            if (projectId == Guid.Empty)
            {
                var dataCorruptionStringFormat = "Data corruption -> missing projectId for batch '{0}' with existing tasks.";
                errors++;
                var logMessage = string.Format(dataCorruptionStringFormat, batchId);
                appendLog(logMessage);
                continue;
            }

            // Skipped and completed groups have separate try blocks, so a failure among the
            // skipped groups does not stop the completed ones.
            try
            {
                // Cancellation surfaces as OperationCanceledException, which the general catch
                // below logs as an unexpected failure and counts as one error; the outer loop then
                // moves on to the next batch.
                cancellationToken.ThrowIfCancellationRequested();
                var groupIndex = 0;
                var skippedGroupsCount = skippedTaskGroupCollectionForOneBatch.Count;
                foreach (var skippedTaskGroup in skippedTaskGroupCollectionForOneBatch)
                {
                    groupIndex++;
                    if (skippedTaskGroup.SkippedTasks == null)
                    {
                        //this should not happen, but that's why we don't increase tasksCount
                        continue;
                    }

                    // Counted before posting and kept across all batches, so the progress text
                    // includes the group being sent.
                    numberOfPostedTasks += skippedTaskGroup.SkippedTasks.Count;

                    appendLog($"PostSkippedTasksUpdateAsync {batchFriendlyName} - {batchToProcess.Id} : Group {groupIndex} / {skippedGroupsCount}");

                    updateProgressMessage($"Sending data task group ( {numberOfPostedTasks} tasks uploaded )");
                    var groupUpdateOperationResult = 
                        await _httpClient.PostSkippedTasksUpdateAsync(projectId, batchId, skippedTaskGroup.SkippedTasks, cancellationToken);
                    appendLog("Done - " + groupUpdateOperationResult);
                    // Per-task server errors are counted one by one: a group with three rejected
                    // tasks adds 3, not 1.
                    if (groupUpdateOperationResult.Errors != null && groupUpdateOperationResult.Errors.Count > 0)
                    {
                        errors += groupUpdateOperationResult.Errors.Count;
                        var detailedErrorMessage = string.Join("\r\n", groupUpdateOperationResult.Errors.Select(a => $"Failed for task: {a.Key}: {a.Value}"));
                        var logMessage = $"FAILED: Uploading skipped tasks for batch '{batchId}' to server. Some tasks (Count: {groupUpdateOperationResult.Errors.Count}) were not synchronized - {detailedErrorMessage}";
                        appendLog(logMessage);
                    }
                    // The result goes to the repository even when some tasks failed, so it
                    // receives both the accepted and the rejected tasks.
                    await _localAuditorBatchRepository.ProcessGroupUploadOperationV2ResultAsync(groupUpdateOperationResult, cancellationToken);
                }
            }
            catch (InvalidDomainOperationException e)
            {
                errors++;
                var logMessage = $"FAILED: Uploading skipped tasks for batch '{batchId}' to server. - {e.GetMessageWithTechnicalDetails()}";
                appendLog(logMessage);
            }
            catch (Exception e)
            {
                errors++;
                var logMessage = $"UNEXPECTED FAILURE {e.GetType().Name}: Uploading skipped tasks for batch  '{batchId}' to server. - {e.GetFullMessageWithStackTrace()}";
                appendLog(logMessage);
            }

            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                var groupIndex = 0;
                var completedGroupCount = completedTaskGroupCollectionForOneBatch.Count;
                foreach (var completedTaskGroup in completedTaskGroupCollectionForOneBatch)
                {
                    if (completedTaskGroup.CompletedTasks == null)
                    {
                        //this should not happen, but that's why we don't increase tasksCount
                        continue;
                    }

                    numberOfPostedTasks += completedTaskGroup.CompletedTasks.Count;
                    updateProgressMessage($"Sending data task group ( {numberOfPostedTasks} tasks uploaded )");
                    groupIndex++;
                    appendLog($"PostFulfilledTasksUpdateAsync {batchFriendlyName} - {batchToProcess.Id} : Group {groupIndex} / {completedGroupCount}");

                    var groupUpdateOperationResult = 
                        await _httpClient.PostFulfilledTasksUpdateAsync(projectId, batchId, completedTaskGroup.CompletedTasks, cancellationToken);

                    appendLog("Done - " + groupUpdateOperationResult);

                    if (groupUpdateOperationResult.Errors != null && groupUpdateOperationResult.Errors.Count > 0)
                    {
                        var uploadedRawDataForTaskFailedMessageFormat = "FAILED: Uploading completed tasks for batch '{0}' to server. Some tasks (Count: {1}) were not synchronized - {2}";
                        // Like the skipped groups, each rejected task adds one error and is listed
                        // with its server message.
                        errors += groupUpdateOperationResult.Errors.Count;
                        var detailedErrorMessage = string.Join("\r\n", groupUpdateOperationResult.Errors.Select(a => $"Failed for task: {a.Key}: {a.Value}"));
                        var logMessage = string.Format(uploadedRawDataForTaskFailedMessageFormat, batchId, groupUpdateOperationResult.Errors.Count, detailedErrorMessage);

                        appendLog(logMessage);
                    }
                    // Processed the same way as the skipped group result, including partial
                    // failures.
                    await _localAuditorBatchRepository.ProcessGroupUploadOperationV2ResultAsync(groupUpdateOperationResult, cancellationToken);
                }
            }
            catch (InvalidDomainOperationException e)
            {
                var uploadedRawDataForTaskFailedMessageFormat = "FAILED: Uploading fulfilled tasks for batch '{0}' to server. - {1}";
                errors++;
                var logMessage = string.Format(uploadedRawDataForTaskFailedMessageFormat, batchId, e.GetMessageWithTechnicalDetails());
                appendLog(logMessage);
            }

            catch (Exception e)
            {
                var uploadedRawDataForTaskUnexpectedFailedMessageFormat = "UNEXPECTED FAILURE {0}: Uploading fulfilled tasks for batch  '{1}' to server. - {2}";
                errors++;
                var logMessage = string.Format(uploadedRawDataForTaskUnexpectedFailedMessageFormat, e.GetType().Name, batchId, e.GetFullMessageWithStackTrace());
                appendLog(logMessage);
            }
        }

        return (errors, batchIds);
    }

    /// <summary>
    /// Trigger background process to recalculate count of tasks on server for provided batche ids
    /// </summary>
    /// <param name="batchIds">Dictionary of batch ids grouped by project ids</param>
    /// <param name="appendLog">Log delegate</param>
    /// <param name="updateProgressMessage">Download progress message delegate</param>
    /// <param name="cancellationToken">Cancellation token used to cancel the process</param>
    public async Task TriggerTasksCountRecalculation(Action<string> appendLog, Action<string> updateProgressMessage, Dictionary<Guid, HashSet<Guid>> batchIds, CancellationToken cancellationToken)
    {
        // Has no try of its own, so any exception from the server call reaches the caller.
        updateProgressMessage("Running trigger to recalculate count of tasks.");
        appendLog($"PostRecalculateCountOfTasksTrigger");
        await _httpClient.PostRecalculateCountOfTasksTrigger(batchIds, cancellationToken);
    }
    
    /// <summary>
    /// Try to associate requested batching
    /// </summary>
    /// <param name="requestedBatch">List of data to request association with</param>
    /// <param name="appendLog">Log delegate</param>
    /// <param name="updateProgressMessage">Download progress message delegate</param>
    /// <param name="cancellationToken">Cancellation token used to cancel the process</param>
    /// <returns>Custom message string if there is an issue or empty string if not</returns>
    public async Task<string> SendRequestToAssociateBatches(RequestedBatchDto requestedBatch, Action<string> appendLog, Action<string> updateProgressMessage, CancellationToken cancellationToken)
    {
        // Returns text for the user: the localized failure and success summary, a not-found
        // message, or an empty string on plain success. Exceptions become the localized
        // request-failed text, and full details go to the log.
        updateProgressMessage("Sending request for a work.");
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            appendLog($"PostWorkRequestAndGetAssignedBatchesAsync");

            var assignRequestedBatchesResultDto = await _httpClient.PostWorkRequestAndGetAssignedBatchesAsync(requestedBatch, cancellationToken);
            appendLog("Done - " + Newtonsoft.Json.JsonConvert.SerializeObject(assignRequestedBatchesResultDto));
            // Any failed batch produces a combined message. The log line is in English with
            // per-batch details, and the user line is localized and carries only the counts.
            if (assignRequestedBatchesResultDto.FailedBatchErrors != null && assignRequestedBatchesResultDto.FailedBatchErrors.Count > 0)
            {
                var requestedDataSucceedMessageFormat = string.Empty;
                var requestedDataSucceedMessageFormatForUser = string.Empty;
                var requestedDataFailedMessageFormat = "FAILED: Requesting of batch assignments finished, some batches (Count: {0}) were not assigned. {1}";
                var requestedDataFailedMessageFormatForUser = _translatorService.GetText("RequestFailure");

                

                // The success part is added only when at least one batch was associated; otherwise
                // its format stays empty and nothing is appended.
                if (assignRequestedBatchesResultDto.AssociatedBatches != null && assignRequestedBatchesResultDto.AssociatedBatches.Count > 0)
                {
                    requestedDataSucceedMessageFormat = "SUCCED: {0} batch(es) was/were successfully assigned.";
                    requestedDataSucceedMessageFormatForUser = _translatorService.GetText("RequestSucced");
                }
                var detailedErrorMessage = string.Join("\r\n", assignRequestedBatchesResultDto.FailedBatchErrors.Select(a => $"Failed for batch: {a.Key}: {a.Value}"));
                // With 2 failed and 3 associated batches, the log reads the FAILED line with Count
                // 2 and its details, then a line break and the SUCCED line with 3.
                var logMessage = string.Format(requestedDataFailedMessageFormat, assignRequestedBatchesResultDto.FailedBatchErrors.Count, detailedErrorMessage) +
                                 (string.IsNullOrWhiteSpace(requestedDataSucceedMessageFormat) ? "" : "\r\n" + string.Format(requestedDataSucceedMessageFormat, assignRequestedBatchesResultDto?.AssociatedBatches?.Count));

                var logMessageForUser = string.Format(requestedDataFailedMessageFormatForUser, assignRequestedBatchesResultDto?.FailedBatchErrors?.Count) +
                                        (string.IsNullOrWhiteSpace(requestedDataSucceedMessageFormatForUser) ? "" : "\r\n" + string.Format(requestedDataSucceedMessageFormatForUser, assignRequestedBatchesResultDto?.AssociatedBatches?.Count));

                appendLog(logMessage);
                return logMessageForUser;
            }
            // Reached only with no failures. A null FailedBatchErrors makes the == 0 test false,
            // so this branch needs an empty failure list and no associated batches.
            if (assignRequestedBatchesResultDto?.FailedBatchErrors?.Count == 0 && assignRequestedBatchesResultDto.AssociatedBatches.Count == 0)
            {
                var message = _translatorService.GetText("NotFoundBatchToAssign");
                return message;
            }

            // An empty string tells the caller that the request succeeded with no message to show.
            return string.Empty;
        }
        catch (InvalidDomainOperationException e)
        {
            // Domain failures log their technical details, but the user sees only the generic
            // localized failure text.
            var requestedDataFailedMessageFormat = "FAILED: Requesting of batch assignments. {0}";
            var logMessage = string.Format(requestedDataFailedMessageFormat, e.GetMessageWithTechnicalDetails());
            var userMessage = _translatorService.GetText("RequestFailed");
            appendLog(logMessage);
            return userMessage;
        }
        catch (Exception e)
        {
            // Unexpected failures also log the exception type and stack trace, and return the same
            // user text as domain failures.
            var requestedDataUnexpectedFailedMessageFormat = "UNEXPECTED FAILURE {0}: Requesting of batch assignments. - {1}";
            var logMessage = string.Format(requestedDataUnexpectedFailedMessageFormat, e.GetType().Name, e.GetFullMessageWithStackTrace());
            var userMessage = _translatorService.GetText("RequestFailed");
            appendLog(logMessage);
            return userMessage;
        }
    }
}
