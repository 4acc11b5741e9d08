// A stand-in for the app maker's framework (mikonboard.shared.xapps.Infrastructure), written from its
// callers in src/ZenbeFen: the synchronous and asynchronous ICommand implementations view models expose.
using System.Windows.Input;

namespace mikonboard.shared.xapps.Infrastructure
{
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        public void RaiseCanExecuteChanged(object sender) => CanExecuteChanged?.Invoke(sender ?? this, EventArgs.Empty);
    }

    public class SyncCommand : CommandBase
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public SyncCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public SyncCommand(Action execute, Func<bool> canExecute)
            : this(_ => execute(), canExecute == null ? null : _ => canExecute())
        {
            if (execute == null) throw new ArgumentNullException(nameof(execute));
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter)) _execute(parameter);
        }
    }

    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync(object parameter = null);
    }

    /// <summary>
    /// Runs an asynchronous action. The restriction delegate gates every execution. Unless
    /// <c>executeImmediately</c> is set, the command is disabled while an execution is running and
    /// further calls are ignored until it ends; with it set, each call starts at once.
    /// </summary>
    public class AsyncCommand : CommandBase, IAsyncCommand
    {
        private readonly Func<object, CancellationToken, Task> _execute;
        private readonly Func<object, bool> _restrictionDelegate;
        private readonly bool _executeImmediately;
        private int _running;

        public AsyncCommand(Func<object, CancellationToken, Task> execute, Func<object, bool> restrictionDelegate = null, bool executeImmediately = false)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _restrictionDelegate = restrictionDelegate;
            _executeImmediately = executeImmediately;
        }

        public override bool CanExecute(object parameter)
            => (_executeImmediately || Volatile.Read(ref _running) == 0) && (_restrictionDelegate?.Invoke(parameter) ?? true);

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter)) return;
            if (!_executeImmediately && Interlocked.CompareExchange(ref _running, 1, 0) != 0) return;
            if (_executeImmediately) Interlocked.Increment(ref _running);
            RaiseCanExecuteChanged(this);
            try
            {
                await _execute(parameter, CancellationToken.None);
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                RaiseCanExecuteChanged(this);
            }
        }

        /// <summary>From a binding nobody awaits the run, so a failure is logged instead of thrown.</summary>
        public override async void Execute(object parameter)
        {
            try
            {
                await ExecuteAsync(parameter);
            }
            catch (Exception ex)
            {
                XAppsServiceLocator.Log.Error($"{nameof(AsyncCommand)} failed: {ex}");
            }
        }
    }
}
