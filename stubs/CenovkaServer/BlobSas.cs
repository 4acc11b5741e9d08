// Stands in for the maker's server (and the sign-in service), written from the app's calls in
// src/ZenbeFen: hands out container SAS URIs for blob storage - here Azurite's development
// storage account - into which the app uploads photos (upload-media/upload-info) and its
// synchronization log (upload-info). The container is created when missing.
using Azure.Storage;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;

namespace CenovkaServer;

public class BlobSas
{
    // Azurite's development storage account and its well-known key (public, development only).
    public const string DevAccountName = "devstoreaccount1";
    public const string DevAccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
    public const string DefaultEndpoint = "http://127.0.0.1:10000/devstoreaccount1";

    private readonly BlobServiceClient _service;
    private readonly TimeSpan _lifetime;

    public BlobSas(string endpoint, int lifetimeMinutes)
    {
        var options = new BlobClientOptions();
        // Fail fast when the storage is down, so the app gets an error instead of a long wait.
        options.Retry.MaxRetries = 1;
        options.Retry.Delay = TimeSpan.FromMilliseconds(200);
        options.Retry.NetworkTimeout = TimeSpan.FromSeconds(5);
        _service = new BlobServiceClient(new Uri(endpoint), new StorageSharedKeyCredential(DevAccountName, DevAccountKey), options);
        _lifetime = TimeSpan.FromMinutes(lifetimeMinutes > 0 ? lifetimeMinutes : 120);
    }

    public string Endpoint => _service.Uri.ToString();

    /// <summary>
    /// A SAS URI of the container (created if missing) that allows writing new blobs. Throws when the
    /// storage cannot be reached.
    /// </summary>
    public async Task<string> GetContainerSasUriAsync(string containerName, CancellationToken cancellationToken)
    {
        var container = _service.GetBlobContainerClient(containerName);
        await container.CreateIfNotExistsAsync(cancellationToken: cancellationToken);
        var permissions = BlobContainerSasPermissions.Read | BlobContainerSasPermissions.Add
                          | BlobContainerSasPermissions.Create | BlobContainerSasPermissions.Write
                          | BlobContainerSasPermissions.List;
        return container.GenerateSasUri(permissions, DateTimeOffset.UtcNow.Add(_lifetime)).ToString();
    }
}
