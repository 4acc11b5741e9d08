/*
 * Runs three bulk task actions against the active batch through the local auditor batch repository
 * and keeps the screen's task counters current. Each command sets IsBusy and passes the shared
 * ActiveBatchViewModel and a user-entered count to the repository. In a finally block it then
 * reloads the counters, resets its own count to zero and clears IsBusy.
 * GetInCompletedAndAllTasksCount reads the incomplete and total counts, reloads the stored batch
 * into the shared view model and counts its completed tasks. GetAndCompleteExistedTasksIsEnabled
 * is derived from two counts, so the setters that affect it also raise its change notice.
 */
using ZenbeFen.Services;
using dalvetec.shared.xapps;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cenovka.ViewModels
{
    public class DevelopersViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved from the service locator in the constructor rather than passed in as a
        /// parameter.
        /// </summary>
        private readonly ILocalAuditorBatchRepository _localAuditorBatchRepository;
        private int _incompletedTasksCount;
        private int _tasksToCompleteCount;
        private int _completedTasksToUpdateCount;
        private int _freeTasksToCompleteCount;
        private bool _isBusy;
        private int _CountOfTheTasks;
        private int _CompletedTasks;
        /// <summary>
        /// Backing field for the lazily created command; it stays null until
        /// GetAndCompleteExistedTasks is first read.
        /// </summary>
        public AsyncCommand _getAndCompleteExistedTasks;
        public AsyncCommand _getCompletedTasksAndUpdate;
        public AsyncCommand _generateAndCompleteFreeTasks;
        /// <summary>
        /// Shared batch view model: it supplies Id, BasketName and EnableFreeItemCollection, and it
        /// receives the reloaded task list.
        /// </summary>
        private readonly ActiveBatchViewModel _activeBatchViewModel = null;


        public DevelopersViewModel(ActiveBatchViewModel activeBatchViewModel)
        {
            _activeBatchViewModel = activeBatchViewModel;
            _localAuditorBatchRepository = XAppsServiceLocator.Resolve<ILocalAuditorBatchRepository>();
            // GetInCompletedAndAllTasksCount is async void, so the constructor returns as soon as
            // the first repository call yields, and the counters fill in later.
            GetInCompletedAndAllTasksCount();
        }

        public int IncompletedTasksCount
        {
            get => _incompletedTasksCount;
            set
            {
                if (_incompletedTasksCount == value)
                    return;
                _incompletedTasksCount = value;
                RaisePropertyChanged();
                // The enabled flag reads this count, so bindings to it are told to re-evaluate.
                RaisePropertyChangedByName(nameof(GetAndCompleteExistedTasksIsEnabled));
            }
        }

        public int TasksToCompleteCount
        {
            get => _tasksToCompleteCount;
            set
            {
                if (_tasksToCompleteCount == value)
                    return;
                _tasksToCompleteCount = value;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(GetAndCompleteExistedTasksIsEnabled));
            }
        }

        public int CompletedTasksToUpdateCount
        {
            get => _completedTasksToUpdateCount;
            set
            {
                if (_completedTasksToUpdateCount == value)
                    return;
                _completedTasksToUpdateCount = value;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(GetAndCompleteExistedTasksIsEnabled));
            }
        }

        public int FreeTasksToCompleteCount
        {
            get => _freeTasksToCompleteCount;
            set
            {
                if (_freeTasksToCompleteCount == value)
                    return;
                _freeTasksToCompleteCount = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBusy { get {
                return _isBusy;
            } set
            {
                if (_isBusy == value)
                    return;
                _isBusy = value;
                RaisePropertyChanged();
            }  }


        public bool GetAndCompleteExistedTasksIsEnabled
        {
            // Both counts must be positive. With 5 tasks requested and 0 incomplete it is false;
            // with 5 requested and 3 incomplete it is true.
            get => TasksToCompleteCount > 0 && IncompletedTasksCount > 0;
        }
        public string BasketName { get => _activeBatchViewModel.BasketName; }
        public int CountOfTheTasks { 
            get => _CountOfTheTasks;
            set { 
                if (_CountOfTheTasks == value) return;
                _CountOfTheTasks = value;
                RaisePropertyChanged(); 
            }
        }
         public int CompletedTasks { 
            get => _CompletedTasks; 
            set { 
                if (_CompletedTasks == value) return;
                _CompletedTasks = value;
                RaisePropertyChanged(); 
            } 
        }
        /// <summary>
        /// Compares with true, so only a flag that equals true enables free-task generation.
        /// </summary>
        public bool EnableFreeItemCollection { get => _activeBatchViewModel.EnableFreeItemCollection == true; }

        /// <summary>
        /// The command is built on first access and cached in its field. CanCompleteTasks always
        /// returns true, so this restriction never blocks it.
        /// </summary>
        public AsyncCommand GetAndCompleteExistedTasks => _getAndCompleteExistedTasks ?? (_getAndCompleteExistedTasks = new AsyncCommand(
            (param, token) => DoCompleteTasks(param, token), restrictionDelegate: CanCompleteTasks, executeImmediately: true));
        private async Task DoCompleteTasks(object parameter, CancellationToken cancellationToken)
        {
            try
            {
                IsBusy = true;
                // The requested count is passed as entered; the repository decides how many tasks
                // are actually completed.
                await _localAuditorBatchRepository.GetUncompletedTasksAndComplete(_activeBatchViewModel, TasksToCompleteCount, cancellationToken);
            }
            finally
            {
                // Runs in finally, so the counters refresh and IsBusy clears even when the
                // repository call throws or is cancelled. The reload is not awaited, so IsBusy can
                // be false before the new counts arrive.
                GetInCompletedAndAllTasksCount();
                // Clearing the request also makes GetAndCompleteExistedTasksIsEnabled false until
                // a new count is entered.
                TasksToCompleteCount = 0;
                IsBusy = false;
            }
        }

        private bool CanCompleteTasks(object parameter)
        {
            return true;
        }

        public AsyncCommand GetCompletedTasksAndUpdate => _getCompletedTasksAndUpdate ?? (_getCompletedTasksAndUpdate = new AsyncCommand(
            (param, token) => DoUpdateCompletedTasks(param, token), restrictionDelegate: CanUpdateCompletedTasks, executeImmediately: true));
        private async Task DoUpdateCompletedTasks(object parameter, CancellationToken cancellationToken)
        {
            try
            {
                IsBusy = true;
                // Same pattern as completing tasks: the entered count goes to the repository, and
                // the finally block below refreshes the counters and resets the count.
                await _localAuditorBatchRepository.GetAndUpdateCompletedTasks(_activeBatchViewModel, CompletedTasksToUpdateCount, cancellationToken);
            }
            finally
            {
                GetInCompletedAndAllTasksCount();
                CompletedTasksToUpdateCount = 0;
                IsBusy = false;
            }
        }

        private bool CanUpdateCompletedTasks(object parameter)
        {
            return true;
        }

        public AsyncCommand GenerateAndCompleteFreeTasks => _generateAndCompleteFreeTasks ?? (_generateAndCompleteFreeTasks = new AsyncCommand(
            (param, token) => DoCompleteFreeTasks(param, token), restrictionDelegate: CanCompleteFreeTasks, executeImmediately: true));
        private async Task DoCompleteFreeTasks(object parameter, CancellationToken cancellationToken)
        {
            try
            {
                IsBusy = true;
                await _localAuditorBatchRepository.GenerateTasksAndComplete(_activeBatchViewModel, FreeTasksToCompleteCount, cancellationToken);
            }
            finally
            {
                // Reset before the reload here; the reload does not read this count, so the order
                // does not change the result.
                FreeTasksToCompleteCount = 0;
                GetInCompletedAndAllTasksCount();
                IsBusy = false;
            }
        }

        private bool CanCompleteFreeTasks(object parameter)
        {
            // Free-task generation is allowed only when the active batch's free item collection
            // flag is true.
            return EnableFreeItemCollection;
        }

        /// <summary>
        /// Async void: callers cannot await it, and the three repository reads run one after
        /// another.
        /// </summary>
        public async void GetInCompletedAndAllTasksCount()
        {

            IncompletedTasksCount = await _localAuditorBatchRepository.GetBatchIncompletedTasksCountAsync(_activeBatchViewModel.Id);
            CountOfTheTasks = await _localAuditorBatchRepository.GetBatchTasksCountAsync(_activeBatchViewModel.Id);
            // The actions change the stored tasks, so the batch's list is loaded again from the store.
            var storedBatch = await _localAuditorBatchRepository.GetActiveBatchViewModelOrDefaultAsync(_activeBatchViewModel.Id);
            // Hands the stored tasks to the shared batch view model so that its AllTasks reflects
            // what the commands changed before it is counted below.
            _activeBatchViewModel.ResolveDependenciesAndSetAllTasks(storedBatch.AllTasks, new());
            // Skipped tasks are excluded even if they have a completion time.
            CompletedTasks = _activeBatchViewModel.AllTasks.Count(a => a.CF_CompletedAt != null && a.CF_WasSkipped != true);
            // Raised explicitly because the count setters skip notification when a value is
            // unchanged.
            RaisePropertyChangedByName(nameof(GetAndCompleteExistedTasksIsEnabled));
        }
    }
}
