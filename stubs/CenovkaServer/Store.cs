// Stands in for the maker's server (and the sign-in service), written from the app's calls in
// src/ZenbeFen: the server's data - auditors, projects, batches and their tasks - loaded from the
// JSON files of a data folder, kept in memory and changed by what the app sends. With a save folder
// the whole state is written there after every change (never into the data folder it came from).
using Cenovka.CrossStack.Shared.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CenovkaServer;

/// <summary>server.json: settings of the server itself.</summary>
public class ServerConfig
{
    /// <summary>Base64 HMAC-SHA256 key that signs the id and access tokens (at least 32 bytes).</summary>
    public string TokenSigningKey { get; set; }
    public int TokenLifetimeSeconds { get; set; } = 3600;
    public string MediaContainer { get; set; } = "auditor-media";
    public string LogContainer { get; set; } = "auditor-logs";
    public int SasLifetimeMinutes { get; set; } = 120;
    public int? AppRequiredMajorVersion { get; set; }
    public int? AppRequiredMinorVersion { get; set; }
    public int? AppRequiredBuildVersion { get; set; }
}

/// <summary>auditors.json: the people who can sign in (no password).</summary>
public class AuditorRecord
{
    public Guid Id { get; set; }
    public string UserName { get; set; }
    public string DisplayName { get; set; }
    public string Email { get; set; }
    public bool EnableAutomaticProjectAssignment { get; set; }
    /// <summary>Projects the auditor has access to; the access token names them (claim p-aud).</summary>
    public List<Guid> ProjectIds { get; set; } = new();
}

/// <summary>projects.json: a project and the batch settings and code lists all its batches share.</summary>
public class ProjectRecord
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    /// <summary>Fields of CollectableAuditorBatchWithoutTasksDto (Collect* flags, lookup lists ...).</summary>
    public JObject BatchSettings { get; set; }
}

/// <summary>batches.json: one batch (a store visit) with its tasks.</summary>
public class BatchRecord
{
    public Guid Id { get; set; }
    public Guid ProjectId { get; set; }
    /// <summary>Null while the batch waits for a work request.</summary>
    public Guid? AssignedAuditorId { get; set; }
    public string SyncCode { get; set; }
    public string WaveCode { get; set; }
    public string StoreId { get; set; }
    /// <summary>Fields of CollectableAuditorBatchWithoutTasksDto for this batch, over the project's BatchSettings.</summary>
    public JObject Batch { get; set; }
    public List<CollectableTaskDto> Tasks { get; set; } = new();

    /// <summary>The batch as the app gets it (built at load, then kept up to date).</summary>
    [JsonIgnore] public CollectableAuditorBatchWithoutTasksDto Dto { get; set; }
}

public class Store
{
    public static readonly JsonSerializerSettings JsonSettings = new()
    {
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        DateParseHandling = DateParseHandling.DateTimeOffset,
    };

    private static readonly JsonSerializer Serializer = JsonSerializer.Create(JsonSettings);

    /// <summary>Every read and change of the state happens under this lock.</summary>
    public readonly object Gate = new();

    public ServerConfig Config { get; private set; }
    public List<AuditorRecord> Auditors { get; private set; }
    public List<ProjectRecord> Projects { get; private set; }
    public List<BatchRecord> Batches { get; private set; }

    /// <summary>How far the server's clock (the time the app checks the device's clock against) runs ahead of this machine's.</summary>
    public TimeSpan ClockOffset { get; set; }

    private readonly string _saveDir;
    private DateTimeOffset _lastNow = DateTimeOffset.MinValue;

    private Store(string saveDir) => _saveDir = saveDir;

    public static Store Load(string dataDir, string saveDir)
    {
        var store = new Store(saveDir)
        {
            Config = Read<ServerConfig>(dataDir, "server.json"),
            Auditors = Read<List<AuditorRecord>>(dataDir, "auditors.json"),
            Projects = Read<List<ProjectRecord>>(dataDir, "projects.json"),
            Batches = Read<List<BatchRecord>>(dataDir, "batches.json"),
        };
        foreach (var batch in store.Batches)
            store.BuildBatch(batch);
        return store;
    }

    private static T Read<T>(string dir, string name)
    {
        var path = Path.Combine(dir, name);
        if (!File.Exists(path)) throw new FileNotFoundException($"Data file missing: {path}");
        return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), JsonSettings)
               ?? throw new InvalidDataException($"Data file is empty: {path}");
    }

    private void BuildBatch(BatchRecord batch)
    {
        var project = Projects.FirstOrDefault(p => p.Id == batch.ProjectId)
                      ?? throw new InvalidDataException($"Batch {batch.Id} names unknown project {batch.ProjectId}");
        var dto = new CollectableAuditorBatchWithoutTasksDto();
        Populate(project.BatchSettings, dto);
        Populate(batch.Batch, dto);
        dto.Id = batch.Id;
        dto.ProjectId = batch.ProjectId;
        dto.ProjectName ??= project.Name;
        dto.AssignedAuditorUsername = FindAuditor(batch.AssignedAuditorId)?.UserName;
        // The app walks the code lists; an absent one is sent as an empty list, not null.
        foreach (var property in typeof(CollectableAuditorBatchWithoutTasksDto).GetProperties())
        {
            if (property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                && property.GetValue(dto) == null)
                property.SetValue(dto, Activator.CreateInstance(property.PropertyType));
        }
        batch.Dto = dto;

        var defaultTimestamp = dto.ServerLastGeneratedOrUpdatedAt ?? dto.ServerCreatedAt ?? new DateTimeOffset(2025, 1, 1, 0, 0, 0, TimeSpan.Zero);
        batch.Tasks ??= new List<CollectableTaskDto>();
        for (var i = 0; i < batch.Tasks.Count; i++)
        {
            var task = batch.Tasks[i];
            task.AuditorBatchId = batch.Id;
            if (task.BatchInsertOrderIndex == 0) task.BatchInsertOrderIndex = i + 1;
            task.ServerTimestampDataOrDefinitionLastUpdatedAt ??= defaultTimestamp;
            task.ServerTimestampDataOrDefinitionLastUpdatedBy ??= "import";
        }
    }

    public static void Populate(JObject source, object target)
    {
        if (source == null) return;
        using var reader = source.CreateReader();
        Serializer.Populate(reader, target);
    }

    public static JObject ToJObject(object value) => JObject.FromObject(value, Serializer);

    /// <summary>Server time for change stamps; strictly increasing, so "changed after" never misses a change.</summary>
    public DateTimeOffset Now()
    {
        var now = DateTimeOffset.UtcNow;
        if (now <= _lastNow) now = _lastNow.AddTicks(1);
        _lastNow = now;
        return now;
    }

    public AuditorRecord FindAuditor(Guid? id) => id == null ? null : Auditors.FirstOrDefault(a => a.Id == id);

    public BatchRecord FindBatch(Guid id) => Batches.FirstOrDefault(b => b.Id == id);

    /// <summary>Writes the whole state into the save folder, if one was given. Call under Gate.</summary>
    public void Save()
    {
        if (_saveDir == null) return;
        Directory.CreateDirectory(_saveDir);
        foreach (var batch in Batches)
            batch.Batch = ToJObject(batch.Dto);
        Write("server.json", Config);
        Write("auditors.json", Auditors);
        Write("projects.json", Projects);
        Write("batches.json", Batches);
    }

    private void Write(string name, object value)
    {
        var text = "// State saved by the stand-in for the maker's server (stubs/CenovkaServer); usable as --data.\n"
                   + JsonConvert.SerializeObject(value, Formatting.Indented, JsonSettings);
        var path = Path.Combine(_saveDir, name);
        File.WriteAllText(path + ".tmp", text);
        File.Move(path + ".tmp", path, overwrite: true);
    }
}
