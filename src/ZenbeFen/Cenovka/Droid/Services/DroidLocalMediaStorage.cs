/*
 * Keeps captured media under the Documents folder: files waiting for upload live in
 * media/<batchId>/, and files moved aside live in backup/media/<batchId>/. Callers move a file
 * into its batch folder, list batch folders and their files, delete single files and then remove a
 * batch folder once it is empty, or move a file to backup. DeleteOLdMediaFiles removes backup
 * files last accessed more than 30 days ago. Every method runs synchronously and returns a
 * completed task, so exceptions come out of the call itself rather than out of the returned task.
 */
using ZenbeFen.Services;

namespace Cenovka.Droid.Services
{
    public class DroidLocalMediaStorage : ILocalMediaStorage
    {
        /// <summary>
        /// Subfolder name for pending uploads, which is also nested under the backup folder to give
        /// backup/media.
        /// </summary>
        private const string PendingUploadMediaFolder = "media";
        private const string BackupFolder = "backup";


        /// <summary>
        /// The batch folder is created on demand, and the file keeps its name, so File.Move throws
        /// if the batch folder already holds a file with that name.
        /// </summary>
        public Task MoveToPendingUploadMediaLocationAsync(string sourceFilePath, string batchId)
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            //check if batchId folder exists
            var batchFolder = Path.Combine(storagePath, PendingUploadMediaFolder, batchId);
            if (!Directory.Exists(batchFolder)) Directory.CreateDirectory(batchFolder);

            var fileName = Path.GetFileName(sourceFilePath);
            if (fileName == null) throw new InvalidOperationException("Invalid filepath : " + sourceFilePath + " - Unable to extract filename");

            var outputPath = Path.Combine(batchFolder, fileName);
            //do NOT rename file here ! -
            //opatreni z 03/2019: v dusledku operaci delete a push muze dojit k syncne dvou stejnojmennych souboru. Po push dojde k jejich prejmenovani RUCNE navazane na nove metadata.

            System.IO.File.Move(sourceFilePath, outputPath);
            return Task.FromResult(0);
        }

        /// <summary>
        /// The batch id is the name of the folder holding the source file, e.g. ".../media/7/a.jpg"
        /// goes to backup/media/7/a.jpg, and a blank folder name falls back to "__unknown".
        /// </summary>
        public Task MoveToBackupMediaLocation(string sourceFilePath)
        {
            var fileName = Path.GetFileName(sourceFilePath);
            if (fileName == null) throw new InvalidOperationException("Invalid filepath : " + sourceFilePath + " - Unable to extract filename");

            var directory = Path.GetDirectoryName(sourceFilePath);
            if (directory == null) throw new InvalidOperationException("Invalid filepath : " + sourceFilePath + " - Unable to extract full folder path");

            var directoryInfo = new DirectoryInfo(directory);
            var batchId = directoryInfo.Name;
            if (batchId == null) throw new InvalidOperationException("Invalid filepath : " + sourceFilePath + " - Unable to extract folder name");

            if (string.IsNullOrWhiteSpace(batchId))
            {
                batchId = "__unknown";
            }

            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            //check if batchId folder exists
            var batchFolder = Path.Combine(storagePath, BackupFolder, PendingUploadMediaFolder, batchId);
            if (!Directory.Exists(batchFolder)) Directory.CreateDirectory(batchFolder);

            
            var outputPath = Path.Combine(batchFolder, fileName);
            //opatreni z 03/2019: v dusledku operaci delete a push muze dojit k syncne dvou stejnojmennych souboru. Po push dojde k jejich prejmenovani RUCNE navazane na nove metadata.

            System.IO.File.Move(sourceFilePath, outputPath);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns without logging when no backup folder exists. Files are first collected across
        /// batch folders in enumeration order and only then checked for age, so each run looks at
        /// no more than 501 files.
        /// </summary>
        public void DeleteOLdMediaFiles(Action<string> appendLog)
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            var backupFolder = Path.Combine(storagePath, BackupFolder, PendingUploadMediaFolder);
            if (!Directory.Exists(backupFolder)) return;

            appendLog.Invoke($"Starting deleting old media files: {DateTimeOffset.Now}");

            var backupDirectoryInfo = new DirectoryInfo(backupFolder);
            var backupBatchDirectories = backupDirectoryInfo.EnumerateDirectories().ToList();
            var filesToDelete = new List<FileInfo>();
            foreach (var batchFolder in backupBatchDirectories)
            {
                foreach (var batchFile in batchFolder.EnumerateFiles())
                {
                    // The check comes before Add, so the list stops at 501 entries, not 500, and
                    // the outer check below then ends the folder loop as well.
                    if (filesToDelete.Count > 500)
                    {
                        break;
                    }

                    filesToDelete.Add(batchFile);
                }
                if (filesToDelete.Count > 500)
                {
                    break;
                }
            }

            foreach (var file in filesToDelete)
            {
                // A file is removed only when it was last accessed more than 30 days before now,
                // e.g. a file accessed 31 days ago is deleted and one accessed 29 days ago is
                // kept.
                if (file.LastAccessTime < DateTime.Now.AddDays(-30))
                {
                    file.Delete();
                    appendLog.Invoke($"Deleted old media file '{file.Name}' -LastAccessTime= {file.LastAccessTime}.");
                }
            }

            // The count reported is of files collected, whether or not they were old enough to
            // delete.
            appendLog.Invoke($"Finish - deleted files {filesToDelete.Count}.Finished in {DateTimeOffset.Now}");
        }

        /// <summary>
        /// Returns folder names only, not paths, and an empty list when the pending media folder
        /// does not exist.
        /// </summary>
        public Task<List<string>> GetBatchFolderNamesFromPendingUploadMediaLocationAsync()
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            var uploadFolder = Path.Combine(storagePath, PendingUploadMediaFolder);
            var directoryInfo = new DirectoryInfo(uploadFolder);
            if (directoryInfo.Exists)
            {
                var directories = directoryInfo.EnumerateDirectories().Select(a => a.Name).ToList();
                return Task.FromResult(directories);
            }

            return Task.FromResult(new List<string>());
        }

        /// <summary>
        /// Lists the full paths of files directly inside the batch folder, not in its subfolders,
        /// and returns an empty list when the batch folder is missing.
        /// </summary>
        public Task<List<string>> GetMediaFullPathsFromPendingUploadMediaLocationAsync(string batchId)
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            //check if batchId folder exists
            var batchFolder = Path.Combine(storagePath, PendingUploadMediaFolder, batchId);
            var directoryInfo = new DirectoryInfo(batchFolder);
            if (directoryInfo.Exists)
            {
                var mediaPaths = directoryInfo.EnumerateFiles().Select(a => a.FullName).ToList();

                return Task.FromResult(mediaPaths);
            }

            return Task.FromResult(new List<string>());
        }

        /// <summary>
        /// Returns true only when the file existed and was deleted; a missing batch folder or a
        /// missing file gives false.
        /// </summary>
        public Task<bool> DeleteFileFromMediaFolderIfExistsAsync(string batchId, string fileName)
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            //check if batchId folder exists
            var batchFolder = Path.Combine(storagePath, PendingUploadMediaFolder, batchId);
            var directoryInfo = new DirectoryInfo(batchFolder);
            if (directoryInfo.Exists)
            {
                var mediaPath = Path.Combine(directoryInfo.FullName, fileName);
                if (System.IO.File.Exists(mediaPath))
                {
                    System.IO.File.Delete(mediaPath);
                    return Task.FromResult(true);
                }
            }

            return Task.FromResult(false);
        }

        /// <summary>
        /// The folder is removed only when it holds no files and no subfolders, and a missing
        /// folder is left as it is.
        /// </summary>
        public Task DeleteBatchMediaFolderIfEmpty(string batchId)
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            var batchFolder = Path.Combine(storagePath, PendingUploadMediaFolder,  batchId);
            if (!Directory.Exists(batchFolder))
                return Task.FromResult(0);

            var directoryInfo = new DirectoryInfo(batchFolder);
            var anyFilesInDirectory = directoryInfo.EnumerateFiles().Any();
            var anyDirectoriesInDirectory = directoryInfo.EnumerateDirectories().Any();
            if (anyFilesInDirectory == false && anyDirectoriesInDirectory == false)
            {
                directoryInfo.Delete();
            }

            return Task.FromResult(0);
        }
    }
}
