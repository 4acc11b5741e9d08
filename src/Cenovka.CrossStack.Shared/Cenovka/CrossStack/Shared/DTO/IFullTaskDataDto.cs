namespace Cenovka.CrossStack.Shared.DTO;

/// <summary>
/// Whole task data as it travels between client and server: collected values, completion,
/// creation and last update data, with the native (Guid) key columns.
/// </summary>
public interface IFullTaskDataDto : ITaskData, ITaskCF_CompletionData, ITaskCF_CreationData, ITaskCF_LastUpdateData, ITaskDataBase_NativeColumns, ITaskDataForRelatedEntities_NativeColumns
{
}
