using System.Windows.Input;

namespace Shared.Utils
{
    /// <summary>
    /// Helper functions for commands.
    /// </summary>
    public static class CommandUtils
    {
        /// <summary>
        /// Executes <paramref name="command"/> if it exists and can execute with <paramref name="parameter"/>.
        /// </summary>
        /// <returns>True if the command has been executed.</returns>
        public static bool TryExecute(this ICommand command, object parameter = null)
        {
            if (command == null || !command.CanExecute(parameter))
            {
                return false;
            }

            command.Execute(parameter);
            return true;
        }
    }
}
