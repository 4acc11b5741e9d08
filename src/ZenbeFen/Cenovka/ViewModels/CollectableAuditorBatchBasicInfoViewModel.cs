/*
 * Batch view model that adds task and facing counters to the shared batch fields. Each counter
 * stores its value and raises PropertyChanged only when the new value differs, so setting the same
 * number again notifies no one. CollectProjectFacingType is a plain nullable property without
 * change notification.
 */
namespace Cenovka.ViewModels
{ 
    public class CollectableAuditorBatchBasicInfoViewModel : CollectableAuditorBatchViewModelBase
    {

        private int _countOfCompletedTasks;
        private int _countOfSkippedTasks;
        private int _countOfIncompleteTasks;
        private int _collectedFacingCount;

        public int CountOfCompletedTasks
        {
            get
            {
                return _countOfCompletedTasks;
            }
            set
            {
                if (_countOfCompletedTasks == value)
                    return;

                _countOfCompletedTasks = value;
                RaisePropertyChanged(nameof(CountOfCompletedTasks));
            }
        }
        public int CountOfSkippedTasks
        {
            get
            {
                return _countOfSkippedTasks;
            }
            set
            {
                if (_countOfSkippedTasks == value)
                    return;

                _countOfSkippedTasks = value;
                RaisePropertyChanged(nameof(CountOfSkippedTasks));
            }
        }
        public int CountOfIncompleteTasks
        {
            get
            {
                return _countOfIncompleteTasks;
            }
            set
            {
                if (_countOfIncompleteTasks == value)
                    return;

                _countOfIncompleteTasks = value;
                RaisePropertyChanged(nameof(CountOfIncompleteTasks));
            }
        }

        public int CollectedFacingCount
        {
            get
            {
                return _collectedFacingCount;
            }
            set
            {
                if (_collectedFacingCount == value)
                    return;

                _collectedFacingCount = value;
                RaisePropertyChanged(nameof(CollectedFacingCount));
            }
        }
        /// <summary>
        /// If true, the Facing Types are collected from the project, individually for each task.
        /// </summary>
        public bool? CollectProjectFacingType { get; set; }
    }
}
