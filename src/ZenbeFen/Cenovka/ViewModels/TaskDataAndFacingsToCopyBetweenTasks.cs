/*
 * Bundles task data, facing type, location and image data, and selected catalog filters for
 * copying between tasks; each property starts as a new instance.
 */
using Cenovka.Model;

namespace Cenovka.ViewModels
{
    public class TaskDataAndFacingsToCopyBetweenTasks : ITaskDataAndFacingsToCopyBetweenTasks
    {
        public TaskViewModelDataToCopy TaskViewModelDataToCopy { get; set; } = new();

        public FacingTypeLocationAndImageTuple FacingTypeLocationAndImageTuple { get; set; } = new();

        public SelectedSearchableCatalogItemFilters SelectedSearchableCatalogItemFilters { get; set; } = new();
    }
}
