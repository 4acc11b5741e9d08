using Cenovka.CrossStack.Shared;

namespace Cenovka.ViewModels;

/// <summary>
/// The task values carried from one task to the next: the collected data with its related ids,
/// and the level 3 category.
/// </summary>
public interface ITaskViewModelDataToCopy : ITaskCF_ScalarData, ITaskCF_PromoValuesData, ITaskDataBase_NativeColumns, ITaskDataForRelatedEntities_NativeColumns
{
    string L3CategoryId { get; set; }
}
