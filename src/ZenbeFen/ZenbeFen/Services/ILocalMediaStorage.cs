/*
 * Declares file moves and deletions for media kept in per-batch folders of a pending-upload
 * location plus a backup location; batch ids are strings, and log lines return through a callback.
 */
using Plugin.Settings.Abstractions;

namespace ZenbeFen.Services;

public interface ILocalMediaStorage
{
    Task MoveToPendingUploadMediaLocationAsync(string sourceFilePath, string batchId);
    
    Task MoveToBackupMediaLocation(string sourceFilePath);
    
    void DeleteOLdMediaFiles(Action<string> appendLog);
    
    Task<List<string>> GetBatchFolderNamesFromPendingUploadMediaLocationAsync();

    Task<List<string>> GetMediaFullPathsFromPendingUploadMediaLocationAsync(string batchId);

    Task DeleteBatchMediaFolderIfEmpty(string batchId);
    
    Task<bool> DeleteFileFromMediaFolderIfExistsAsync(string batchId, string fileName);

}
