namespace ZenbeFen.Services;

public interface IAzureStorageUploadOperationFactory
{
    /// <summary>
    /// Creates an upload context for the blob container the SAS URI grants access to.
    /// </summary>
    IAzureStorageUploadOperationContext CreateNewFromSasUri(Uri sasUri);
}
