/*
 * Declares the synchronization contract: a full data and picture sync for the user, a time and
 * version check that also yields a log upload URI, a log upload, and a batch association request.
 * Progress flows back through the appendLog and updateProgressMessage callbacks.
 * IsSynchronizingData and LastSynchronizationOfData expose the current state.
 */
using Cenovka.CrossStack.Shared.DTO;

namespace ZenbeFen.Services;

public interface ISynchronizationService
{
    /// <summary>
    /// Three flags steer one run: full download and overwrite, picture upload over 3G, and clearing
    /// of stale data.
    /// </summary>
    Task<SynchronizeDataForUserResult> SynchronizeDataAndPicturesForUserAsync(
        bool forceFullDownloadAndOverwrite,
        bool tryToUploadPicturesOver3G,
        bool clearStaleData,
        Action<string> appendLog,
        Action<string> updateProgressMessage,
        CancellationToken cancellationToken = default);


    bool IsSynchronizingData { get; }

    DateTimeOffset? LastSynchronizationOfData { get; }

    Task<CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult> CheckTimeAndApplicationVersionForUserAsync(
        CancellationToken cancellationToken = default);

    /// <summary>
    /// getLog is a delegate, so the log text is produced only when the implementation invokes it.
    /// </summary>
    Task<bool> TryToUploadLog(string uploadLogSasUri,
        Func<string> getLog,
        Action<string> appendLog,
        Action<string> updateProgressMessage,
        string version,
        string buildMode,
        CancellationToken cancellationToken);

    Task<string> SendRequestToAssociateBatches(RequestedBatchDto requestedBatch,
        Action<string> appendLog,
        Action<string> updateProgressMessage,
        CancellationToken cancellationToken);
}
