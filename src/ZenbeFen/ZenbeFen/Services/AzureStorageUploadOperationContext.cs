/*
 * Uploads either a local file or a caller-supplied stream as a blob into the one container passed
 * to the constructor. In both methods the blob name is only the file-name part of the given path,
 * so the folder is dropped and files with the same name from different folders map to the same
 * blob.
 */
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;

namespace ZenbeFen.Services
{
    internal class AzureStorageUploadOperationContext : IAzureStorageUploadOperationContext
    {
        private readonly BlobContainerClient _accessBlobContainer;

        internal AzureStorageUploadOperationContext(BlobContainerClient accessBlobContainer)
        {
            _accessBlobContainer = accessBlobContainer;
        }

        public async Task UploadFileAsync(string fileToUpload)
        {
            string blobName = Path.GetFileName(fileToUpload);
            BlobClient blobreference = _accessBlobContainer.GetBlobClient(blobName);
            using FileStream fileStream = new(fileToUpload, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 8192);
            await blobreference.UploadAsync(fileStream);
        }

        /// <summary>
        /// The path is used only to name the blob, and the caller keeps ownership of the stream
        /// because this method never disposes it.
        /// </summary>
        public async Task UploadFromStream(string fileToUpload, Stream stream)
        {
            string blobName = Path.GetFileName(fileToUpload);
            BlobClient blobreference = _accessBlobContainer.GetBlobClient(blobName);
            await blobreference.UploadAsync(stream);

        }
    }
}
