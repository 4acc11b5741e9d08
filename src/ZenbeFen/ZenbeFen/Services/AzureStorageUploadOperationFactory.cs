/*
 * Turns a SAS URI into an upload context by wrapping it in a container client, so both the target
 * container and the access rights come from that URI.
 */
namespace ZenbeFen.Services
{
    public class AzureStorageUploadOperationFactory : IAzureStorageUploadOperationFactory
    {

        public IAzureStorageUploadOperationContext CreateNewFromSasUri(Uri sasUri)
        {
            var serviceClient = new Azure.Storage.Blobs.BlobContainerClient(sasUri);
            var operationContext = new AzureStorageUploadOperationContext(serviceClient);
            return operationContext;
        }
    }
}
