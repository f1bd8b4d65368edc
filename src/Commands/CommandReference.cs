/*
 * Freezable command wrapper that can be declared as a resource and bound to a real command. Calls
 * are passed to that command, and its CanExecuteChanged notifications go to this wrapper's
 * handlers.
 */
#region USING DIRECTIVES

using System;
using System.Windows;
using System.Windows.Input;

#endregion

namespace SharpF2.Commands
{
    public class CommandReference : Freezable, ICommand
    {
        #region ===================== DEPENDENCYPROPERTIES ======================

        /// <summary>
        /// A dependency property, so the wrapped command can come from a data binding; each change
        /// runs OnCommandChanged.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference),
              new PropertyMetadata(OnCommandChanged));

        #endregion

        #region ========================== EVENTS ========================

        /// <summary>
        /// Holds handlers that OnCommandChanged later hooks onto the wrapped command.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        #region ============================== METHODS =========================

        public bool CanExecute(object parameter)
        {
            // With no command bound, the wrapper reports it can't run.
            return Command != null && Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // No null check here; callers rely on CanExecute returning false while Command is
            // unset.
            Command.Execute(parameter);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private static void OnCommandChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Casts with as, so a missing reference or a non-command value simply skips the
            // rewiring below.
            var commandReference = d as CommandReference;
            var oldCommand = e.OldValue as ICommand;
            var newCommand = e.NewValue as ICommand;

            if (oldCommand != null && commandReference != null)
            {
                oldCommand.CanExecuteChanged -= commandReference.CanExecuteChanged;
            }

            if (newCommand != null && commandReference != null)
            {
                // Hooks the handlers held at this moment to the new command, so it notifies them
                // directly.
                newCommand.CanExecuteChanged += commandReference.CanExecuteChanged;
            }
        }

        #endregion

        #region ========================== OVERRIDES =========================

        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this factory to create copies of the wrapper when it is cloned or
            // frozen.
            return new CommandReference();
        }
        #endregion
    }
}
