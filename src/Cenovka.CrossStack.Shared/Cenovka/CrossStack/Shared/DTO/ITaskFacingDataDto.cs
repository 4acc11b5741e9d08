namespace Cenovka.CrossStack.Shared.DTO;

/// <summary>
/// Facing record as it travels between client and server, with its creation and last update data.
/// </summary>
public interface ITaskFacingDataDto : ITaskFacingDataEntityOrDtoShared, ITaskCF_CreationData, ITaskCF_LastUpdateData
{
}
