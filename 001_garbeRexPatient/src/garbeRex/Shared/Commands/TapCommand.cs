/*
 * The synchronous counterpart of AsyncTapCommand: an ICommand that runs an Action and ignores
 * calls within a delay window after the last accepted one. TapCommand<T> checks that the parameter
 * fits T before running execute or canExecute and silently skips a parameter that does not fit
 * rather than throwing. canExecute is optional; without it the command always reports itself
 * executable.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace garbeRex.Shared.Commands
{
    public sealed class TapCommand<T> : TapCommand
    {
        /// <summary>
        /// A parameter of the wrong type skips execute but still uses up the tap window, because
        /// the base Execute records the time before calling this lambda.
        /// </summary>
        public TapCommand(Action<T> execute) : base(o =>
        {
            if (IsValidParameter(o))
            {
                execute((T)o);
            }
        }, 1000)
        {
            // The base constructor sees a non-null lambda, so this check is what rejects a null
            // execute.
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public TapCommand(Action<T> execute, Func<T, bool> canExecute) : base(
            o =>
            {
                if (IsValidParameter(o))
                {
                    execute((T)o);
                }
            },
            o => IsValidParameter(o) && canExecute((T)o), 1000)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            if (canExecute == null)
            {
                throw new ArgumentNullException(nameof(canExecute));
            }
        }

        /// <summary>
        /// Examples: for T int, null is invalid; for T int?, null is valid; for T string, null is
        /// valid; a boxed 5 with T string is invalid.
        /// </summary>
        private static bool IsValidParameter(object o)
        {
            if (o != null)
            {
                // The parameter isn't null, so we don't have to worry whether null is a valid option
                return o is T;
            }

            var t = typeof(T);

            // The parameter is null. Is T Nullable?
            if (Nullable.GetUnderlyingType(t) != null)
            {
                return true;
            }

            // Not a Nullable, if it's a value type then null is not valid
            return !(t.GetTypeInfo()).IsValueType;
        }
    }

    public class TapCommand : ICommand
    {
        readonly Func<object, bool> _canExecute;
        readonly Action<object> _execute;
        /// <summary>
        /// Left at its default of DateTime.MinValue, so the first Execute always runs.
        /// </summary>
        DateTime _lastExecution;
        readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
        readonly int _delayMilliseconds = 1000;

        public TapCommand(Action<object> execute, int delayMilliseconds = 1000)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
            _delayMilliseconds = delayMilliseconds;
            _execute = execute;
        }

        /// <summary>
        /// The lambda wraps execute before this body runs, so a null execute is caught here rather
        /// than by the chained constructor.
        /// </summary>
        public TapCommand(Action execute, int delayMilliseconds = 1000) : this(o => execute(), delayMilliseconds)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        /// <summary>
        /// Chains first, so the execute null check and the delay are applied before canExecute is
        /// validated.
        /// </summary>
        public TapCommand(Action<object> execute, Func<object, bool> canExecute, int delayMilliseconds = 1000) : this(execute,delayMilliseconds)
        {
            if (canExecute == null)
            {
                throw new ArgumentNullException(nameof(canExecute));
            }

            _canExecute = canExecute;
        }

        public TapCommand(Action execute, Func<bool> canExecute, int delayMilliseconds = 1000) : this(
            o => execute(),
            o => canExecute(),
            delayMilliseconds

        )
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            if (canExecute == null)
            {
                throw new ArgumentNullException(nameof(canExecute));
            }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // Calls inside the window return silently, and CanExecute is not checked here, so
            // callers that bypass binding must check it themselves.
            if (DateTime.Now - this._lastExecution < TimeSpan.FromMilliseconds(this._delayMilliseconds))
                return;

            this._lastExecution = DateTime.Now;
            _execute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void ChangeCanExecute()
        {
            // Copying to a local means the posted callback invokes the handlers present at raise
            // time, even if the list changes before it runs.
            var handler = CanExecuteChanged;
            if (handler != null)
            {
                if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                {
                    _synchronizationContext.Post((o) => { handler(this, EventArgs.Empty); }, null);
                }
                else
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }


    }
}
