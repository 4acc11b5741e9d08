namespace Cenovka.ViewModels;

/// <summary>
/// State of a task in the batch task list; the numbers match the task state query of the
/// repository (0 open, 1 skipped, 2 completed).
/// </summary>
public enum TaskCollectionStatus
{
    Incomplete = 0,
    Skipped = 1,
    Completed = 2,
}
