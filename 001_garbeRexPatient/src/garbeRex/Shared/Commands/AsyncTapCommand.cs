/*
 * An ICommand wrapping an async delegate that drops taps arriving within a delay window (1000 ms
 * by default) after the last accepted one. The generic subclass casts the parameter to T, and the
 * parameterless overloads are adapted onto the object-based constructor. CanExecuteChanged is
 * raised on the synchronization context captured at construction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace garbeRex.Shared.Commands
{
    public  class AsyncTapCommand<T> : AsyncTapCommand
    {
        /// <summary>
        /// (T)a casts without a type check, so a parameter that is not a T throws
        /// InvalidCastException when the command runs.
        /// </summary>
        public AsyncTapCommand(Func<T, Task> executeAsync, Func<object, bool> canExecute, int delayMilliseconds = 1000 ) : base(
        (a) => executeAsync((T)a), canExecute, delayMilliseconds)
        {

        }

        public AsyncTapCommand(Func<T, Task> executeAsync, Func<bool> canExecute, int delayMilliseconds = 1000) : base(
        (a) => executeAsync((T)a), (a) => canExecute(), delayMilliseconds)
        {

        }

        public AsyncTapCommand(Func<T, Task> executeAsync, int delayMilliseconds = 1000) : base(
        (a) => executeAsync((T)a), (a) => true, delayMilliseconds)
        {

        }

    }

    public class AsyncTapCommand : ICommand
    {
        /// <summary>
        /// This is captured on the constructing thread. It is null when constructed where no
        /// context is set, and then events fire on the caller's thread.
        /// </summary>
        readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        readonly Func<object, Task> _executeAsync;
        readonly Func<object, bool> _canExecute;
        readonly int _delayMilliseconds = 1000;

        public event EventHandler CanExecuteChanged;
        public void ChangeCanExecute()
        {
            if (CanExecuteChanged != null)
            {
                // Posting happens only when called from a different context; otherwise handlers
                // run synchronously here.
                if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                {
                    _synchronizationContext.Post((o) =>
                    {
                        // The handler list is re-read when the posted callback runs, so handlers
                        // removed in the meantime are not called.
                        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                    }, null);
                }
                else
                {
                    CanExecuteChanged.Invoke(this, EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// MinValue lets the very first tap pass the window check.
        /// </summary>
        DateTime _lastExecution = DateTime.MinValue;

        public AsyncTapCommand(Func<object, Task> executeAsync, Func<object, bool> canExecute, int delayMilliseconds = 1000)
        {
            _executeAsync = executeAsync;
            _canExecute = canExecute;
            _delayMilliseconds = delayMilliseconds;
        }

        public AsyncTapCommand(Func<Task> executeAsync, Func<bool> canExecute, int delayMilliseconds = 1000) : this(
        ((o) => executeAsync()),
        ((b) => canExecute()),
        delayMilliseconds

        )
        {

        }
        public AsyncTapCommand(Func<Task> executeAsync, int delayMilliseconds = 1000) : this(
        executeAsync,
        (() => true),
        delayMilliseconds

        )
        {

        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public Task ExecuteAsync()
        {
            return ExecuteAsync(null);
        }

        public Task ExecuteAsync(object parameter)
        {
            // For example, with the 1000 ms default, a tap 400 ms after an accepted one returns a
            // completed task without running the delegate, while a tap at 1200 ms runs it.
            // CanExecute is not consulted here.
            if (DateTime.Now - this._lastExecution < TimeSpan.FromMilliseconds(this._delayMilliseconds))
                return Task.CompletedTask;

            // The timestamp is set before the delegate starts, so the window counts from the start
            // of execution. A slow execution can therefore be started again once 1000 ms have
            // passed.
            this._lastExecution = DateTime.Now;
            return _executeAsync(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            // The returned task is discarded, so ICommand callers cannot await it or see its
            // exceptions.
            ExecuteAsync(parameter);
        }
    }
}
