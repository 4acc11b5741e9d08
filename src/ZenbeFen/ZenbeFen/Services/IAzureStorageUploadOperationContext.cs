namespace ZenbeFen.Services;

/// <summary>
/// Uploads blobs into one container; the blob name is the file name of the given path.
/// </summary>
public interface IAzureStorageUploadOperationContext
{
    Task UploadFileAsync(string fileToUpload);

    Task UploadFromStream(string fileToUpload, Stream stream);
}
