/*
 * Commands built from a view model's methods: Execute calls the given action, CanExecute the
 * optional can-execute function. CanExecuteChanged is raised by RaiseCanExecuteChanged and also
 * follows CommandManager.RequerySuggested, so WPF queries the command again after user input.
 */
#region USING DIRECTIVES

using System;
using System.Windows.Input;

#endregion

namespace SharpF2.Commands
{
    /// <summary>
    /// A command without a parameter: whatever parameter WPF passes is ignored.
    /// </summary>
    public class DelegateCommand : DelegateCommand<object>
    {
        #region ============================== CONSTRUCTORS ====================

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, null)
        {
        }

        /// <summary>
        /// Without a can-execute function the command can always run.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(parameter => executeMethod(),
                   canExecuteMethod == null ? (Func<object, bool>)null : parameter => canExecuteMethod())
        {
        }

        #endregion
    }

    /// <summary>
    /// A command with a typed parameter; a parameter of another type reaches the methods as the
    /// default value, as null does.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        #region ============================== FIELDS ==========================

        private readonly Func<T, bool> canExecuteMethod;
        private readonly Action<T> executeMethod;
        private EventHandler canExecuteChanged;

        #endregion

        #region ============================== CONSTRUCTORS ====================

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        #endregion

        #region ========================== EVENTS ========================

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                canExecuteChanged -= value;
            }
        }

        #endregion

        #region ============================== METHODS =========================

        public bool CanExecute(T parameter)
        {
            return canExecuteMethod == null || canExecuteMethod(parameter);
        }

        public void Execute(T parameter)
        {
            executeMethod(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = canExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter is T ? (T)parameter : default(T));
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter is T ? (T)parameter : default(T));
        }

        #endregion
    }
}
