/*
 * Raises CanExecuteChanged on commands that view models create lazily, so the field handed in may
 * still be null.
 */
namespace SharpF2.Commands
{
    public static class DelegateCommandUtility
    {
        public static void RaiseCanExecuteChanged<T>(DelegateCommand<T> command)
        {
            if (command != null)
                command.RaiseCanExecuteChanged();
        }
    }
}
