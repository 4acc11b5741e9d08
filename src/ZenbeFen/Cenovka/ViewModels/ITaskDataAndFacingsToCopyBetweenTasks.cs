using Cenovka.Model;

namespace Cenovka.ViewModels
{
    /// <summary>
    /// What the batch keeps from the last saved task to preset the next one.
    /// </summary>
    public interface ITaskDataAndFacingsToCopyBetweenTasks
    {
        TaskViewModelDataToCopy TaskViewModelDataToCopy { get; set; }

        FacingTypeLocationAndImageTuple FacingTypeLocationAndImageTuple { get; set; }

        SelectedSearchableCatalogItemFilters SelectedSearchableCatalogItemFilters { get; set; }
    }
}
