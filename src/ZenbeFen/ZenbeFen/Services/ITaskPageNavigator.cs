/*
 * Opens a task page for a TaskViewModel, either creating the page when none exists or rebinding an
 * existing TaskPage to a new view model before opening it.
 */
using Cenovka.ViewModels;
using ZenbeFen.Views;

namespace ZenbeFen.Services;

public interface ITaskPageNavigator
{
    Task<TaskPage> CreateTaskPageIfItDoesNotExistAndThenBindOpenAsync(TaskViewModel taskViewModel, string taskId);

    Task RebindExistingTaskPageAndThenOpenAsync(TaskPage taskPage, TaskViewModel newTaskViewModel, string taskId);
}
