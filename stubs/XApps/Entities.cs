// A stand-in for the app maker's framework (dalvetec.shared.xapps), written from its callers in
// src/ZenbeFen: marker contracts the app's SQLite entities implement.
using Cenovka.CrossStack.Shared;

namespace dalvetec.shared.xapps
{
    /// <summary>An entity that tracks whether it changed since it was last uploaded.</summary>
    public interface IWasChangedSinceLastUpload
    {
    }

    /// <summary>The task data as the SQLite task entity stores it (serialized columns included).</summary>
    public interface ISqliteSerializedTaskData
        : ITaskData, ITaskCF_CompletionData, ITaskCF_CreationData, ITaskCF_LastUpdateData,
          ITaskDataBase_SqliteSerializedColumns, ITaskDataForRelatedEntities_SqliteSerializedColumns
    {
    }
}
