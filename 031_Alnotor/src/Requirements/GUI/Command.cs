using System;
using System.Windows.Input;

namespace Alnotor.Requirements.GUI
{
    /// <summary>
    /// Command that runs an action while it is enabled.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> _execute;
        private bool _enabled = true;

        public Command(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _enabled;
        }

        public void Execute(object parameter)
        {
            if (_enabled)
                _execute?.Invoke(parameter);
        }

        public void Enable()
        {
            SetEnabled(true);
        }

        public void Disable()
        {
            SetEnabled(false);
        }

        private void SetEnabled(bool enabled)
        {
            if (_enabled == enabled) return;
            _enabled = enabled;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
