/*
 * A small ICommand that passes Execute and CanExecute on to delegates given to its constructor.
 * Its CanExecuteChanged event is wired to WPF's CommandManager.RequerySuggested, so bound controls
 * re-check it whenever WPF requeries.
 */
namespace Alnotor.Infrastructure.Forms.WPFControls
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Опдертка для реализации систмы коммандов без дополнительных библиотек
    /// </summary>
    public class UserCommand : ICommand
    {
         
        private Action<object> _execute;

        private Func<object, bool> _canExecute;

        public delegate bool ICommandOnCanExecute(object parameter);

        public delegate void ICommandOnExecute(object parameter);

        public UserCommand(Action<object> onExecuteMethod)
        {
            this._execute = onExecuteMethod;
        }

        public UserCommand(Action<object> onExecuteMethod, Func<object, bool> onCanExecuteMethod)
        {
            this._execute = onExecuteMethod;
            this._canExecute = onCanExecuteMethod;
        }

        /// <summary>
        /// Handlers are attached to the global RequerySuggested event instead of being stored here,
        /// so calling CommandManager.InvalidateRequerySuggested notifies them.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Without a predicate, the command is always executable.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || this._canExecute(parameter);
        }

        /// <summary>
        /// A null execute delegate makes Execute do nothing.
        /// </summary>
        public void Execute(object parameter)
        {
            if (_execute != null)
            {
                _execute(parameter);
            }
        }
    }
}
