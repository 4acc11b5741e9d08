/*
 * Runs the signed-in app against the server replacement and checks what synchronization stores and
 * sends. It covers downloaded batches and tasks, skipped and completed tasks going up, photo
 * upload to blob storage, work requests, device-clock checks and a refused token. Each test drives
 * the UI with phone.Run, then inspects the local SQLite store, the repository, or the server
 * through the app's HTTP client. The helpers open the overview first, so each UI sequence starts
 * from the same page whatever the previous test left behind.
 */
using Azure.Storage.Blobs;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Model;
using mikonboard.shared.xapps;
using ZenbeFen;
using ZenbeFen.Services;

namespace Cenovka.Tests;

[Collection("phone")]
public class SynchronizationTests(Phone phone)
{
    private static readonly Guid ProjectId = Guid.Parse("9a0e0000-0000-4000-8000-000000000001");
    private static readonly Guid AuditorId = Guid.Parse("a0d17000-0000-4000-8000-000000000001");
    private const string FullCheckBatch = "ba700000-0000-4000-8000-000000000001";
    private const string PricesOnlyBatch = "ba700000-0000-4000-8000-000000000002";
    private const string PresenceBatch = "ba700000-0000-4000-8000-000000000003";

    [Fact]
    public async Task A_sync_downloads_the_users_batches_and_tasks_into_the_store()
    {
        phone.SignIn();

        Assert.Contains("[label] Synchronization successful", Synchronize());
        var batches = await phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>().GetBasicInfoForAllBatchesAsync());
        // xUnit's Subset requires the second set to be contained in the first, so the store may
        // also hold batches that other tests in the collection seeded.
        Assert.Subset(batches.Select(b => b.Id.ToString()).ToHashSet(), new HashSet<string> { FullCheckBatch, PricesOnlyBatch, PresenceBatch });
        Assert.Equal(3, (await StoredTasks(PresenceBatch)).Count);
    }

    [Fact]
    public async Task A_completed_and_a_skipped_task_go_up_and_come_back_as_uploaded()
    {
        phone.SignIn();
        Synchronize();
        Overview();
        // Opens the "Prices only" batch, swipes one task left and another right, enters a price
        // and saves. The server checks below expect the left-swiped task to be skipped and the
        // right-swiped one to be completed with that price.
        phone.Run("select Prices only");
        phone.Run("swipe left Cola zero");
        phone.Run("swipe right Sparkling water");
        phone.Run("type EntryActualPrice 1990");
        phone.Run("tap SaveAndClose");
        Overview();
        var changed = await phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>().GetTasksLocallyChangedSinceLastUploadAsync(Guid.Parse(PricesOnlyBatch)));
        // Both tasks must be flagged as changed before the sync uploads them.
        Assert.Equal(2, changed.Count);

        Assert.Contains("[label] Synchronization successful", Synchronize());

        var stored = await StoredTasks(PricesOnlyBatch);
        // After a successful sync, no stored task of the batch may still be flagged.
        Assert.DoesNotContain(stored, t => t.WasChangedSinceLastUpload);
        // Fetches the batch's tasks back from the server to see what it received.
        var onServer = (await phone.On(() => XAppsServiceLocator.Resolve<IAuditorBatchesHttpClient>()
            .GetTasksWithTimestampChangeAfter(ProjectId, AuditorId, Guid.Parse(PricesOnlyBatch), null, default))).ToList();
        var skipped = onServer.Single(t => t.SkuDescription.StartsWith("Cola zero"));
        var completed = onServer.Single(t => t.SkuDescription.StartsWith("Sparkling water"));
        Assert.True(skipped.CF_WasSkipped);
        Assert.NotNull(completed.CF_CompletedAt);
        Assert.NotEqual(true, completed.CF_WasSkipped);
        Assert.NotNull(completed.CF_ActualPrice);
        // The server's price must equal the stored one, so the round trip kept the entered value.
        Assert.Equal(completed.CF_ActualPrice, stored.Single(t => t.Id == completed.Id.ToString()).CF_ActualPrice);
        Assert.True(stored.Single(t => t.Id == skipped.Id.ToString()).CF_WasSkipped);
    }

    [Fact]
    public async Task A_photo_reaches_blob_storage_and_moves_to_the_backup_folder()
    {
        phone.SignIn();
        Overview();
        phone.Run("menu");
        phone.Run("tap Synchronize");
        // The photo is placed under media/<batch id> in the documents folder. After the sync with
        // images, it must be gone from there and present under backup/media/<batch id>.
        var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var name = $"{Guid.NewGuid()}_00_{Guid.NewGuid():N}.jpg";
        Directory.CreateDirectory(Path.Combine(documents, "media", FullCheckBatch));
        await File.WriteAllBytesAsync(Path.Combine(documents, "media", FullCheckBatch, name), [0xFF, 0xD8, 0xFF, 0xD9]);

        phone.Run("tap SynchronizeWithImages");
        var screen = phone.Run("answer Yes");
        phone.Run("back");

        Assert.Contains("[label] 1 picture(s) uploaded", screen);
        Assert.False(File.Exists(Path.Combine(documents, "media", FullCheckBatch, name)));
        Assert.True(File.Exists(Path.Combine(documents, "backup", "media", FullCheckBatch, name)));
        var media = await phone.On(() => XAppsServiceLocator.Resolve<IAuditorBatchesHttpClient>().GetUploadMediaInfoDto(default));
        // Checks for the blob in the container named by the SAS URI the server hands out, using
        // the Azure SDK directly.
        Assert.True((await new BlobContainerClient(new Uri(media.SasUri)).GetBlobClient(name).ExistsAsync()).Value);
    }

    [Fact]
    public async Task A_work_request_assigns_the_batch_with_its_codes_and_syncs_it()
    {
        phone.SignIn();

        // A valid request must switch to the synchronization page, sync, and make the new batch
        // appear on the overview.
        var screen = RequestWork("SYNC-100", "W02", "S1001");

        Assert.Contains("=== < SynchronizationPage ===", screen);
        Assert.Contains("[label] Synchronization successful", screen);
        Assert.Contains("[row] Wave 2 prices", Overview());
        var batches = await phone.On(() => XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>().GetBasicInfoForAllBatchesAsync());
        Assert.Contains(batches, b => b.Id == Guid.Parse("ba700000-0000-4000-8000-000000000004"));
    }

    [Theory]
    [InlineData("NOPE", "W02", "S1001", "[label] No batch was found to assign to you.")]
    [InlineData("SYNC-300", "W03", "S3003", "[label] 1 batch(es) could not be assigned.")]
    public void A_work_request_that_assigns_nothing_says_why(string syncCode, string waveCode, string storeId, string message)
    {
        phone.SignIn();

        var screen = RequestWork(syncCode, waveCode, storeId);
        Overview();

        Assert.Contains("=== < RequestWorkPage ===", screen);
        Assert.Contains("[label] The request failed.", screen);
        Assert.Contains(message, screen);
    }

    [Theory]
    [InlineData(30, false)]
    [InlineData(9, true)]
    [InlineData(-30, true)]
    public async Task Only_a_device_clock_more_than_ten_minutes_behind_the_server_stops_the_sync(int serverAheadMinutes, bool synchronized)
    {
        phone.SignIn();
        using var http = new HttpClient();
        (await http.PutAsync($"{phone.Server}/clock-offset/{serverAheadMinutes}", null)).EnsureSuccessStatusCode();
        // The offset is reset to zero in finally, so later tests sync against the normal clock.
        try
        {
            var screen = Synchronize();

            Assert.Equal(synchronized, screen.Contains("[label] Synchronization successful"));
            Assert.Equal(!synchronized, screen.Contains("[label] Incorrect device time"));
            Assert.Equal(!synchronized, screen.Contains("The clock on this device is wrong."));
        }
        finally
        {
            (await http.PutAsync($"{phone.Server}/clock-offset/0", null)).EnsureSuccessStatusCode();
        }
    }

    [Fact]
    public void A_sync_with_a_token_the_server_refuses_asks_to_sign_in_again()
    {
        phone.SignIn();
        var settings = phone.On(() => XAppsServiceLocator.Resolve<IZenbeFenSettings>());
        var token = phone.On(() => settings.ActiveUserResourceAccessToken);
        // Alters the token's last four characters; the finally restores the original, so later
        // tests stay signed in.
        phone.On(() => settings.ActiveUserResourceAccessToken = token[..^4] + "AAAA");
        try
        {
            var screen = Synchronize();

            Assert.Contains("[label] Synchronization failed", screen);
            Assert.Contains("You need to log in again.", screen);
        }
        finally
        {
            phone.On(() => settings.ActiveUserResourceAccessToken = token);
        }
    }

    /// <summary>Menu, Synchronize: the screen after the sync (its alert answered), then back.</summary>
    private string Synchronize()
    {
        Overview();
        phone.Run("menu");
        var screen = phone.Run("tap Synchronize");
        // An alert, if shown, is closed before going back; the returned screen is the one captured
        // while the alert was up.
        if (screen.Contains("*** alert"))
            phone.Run("answer Close");
        phone.Run("back");
        return screen;
    }

    /// <summary>Menu, Request work, the three codes, Request: the screen after it (its alert answered).</summary>
    private string RequestWork(string syncCode, string waveCode, string storeId)
    {
        Overview();
        phone.Run("menu");
        phone.Run("tap RequestWork");
        phone.Run($"type SyncCodeEntry {syncCode}");
        phone.Run($"type WaveCodeEntry {waveCode}");
        phone.Run($"type StoreIdEntry {storeId}");
        var screen = phone.Run("tap Request");
        // As in Synchronize, any alert is answered, but the returned screen is the one taken while
        // it showed.
        if (screen.Contains("*** alert"))
            phone.Run("answer Close");
        return screen;
    }

    private string Overview()
    {
        phone.Run("menu");
        return phone.Run("tap Overview");
    }

    /// <summary>
    /// Reads task rows straight from the SQLite table, without going through the repository, to see
    /// exactly what was persisted.
    /// </summary>
    private Task<List<CollectableTaskEntity>> StoredTasks(string batchId) => phone.On(() =>
        XAppsServiceLocator.Resolve<ICenovkaBatchesSqlLiteConnectionProvider>().GetSqlLiteConnectionToDb3()
            .Table<CollectableTaskEntity>().Where(t => t.AuditorBatchId == batchId).ToListAsync());
}
