using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Shared.Utils
{
    /// <summary>
    /// Command running an asynchronous action, which can't be executed again while the action runs.
    /// </summary>
    public class ExclusiveAsyncCommand : ICommand
    {
        private readonly Func<Task> m_execute;
        private bool m_running;

        /// <summary>
        /// Creates a command running <paramref name="execute"/>.
        /// </summary>
        public ExclusiveAsyncCommand(Func<Task> execute)
        {
            m_execute = execute;
        }

        /// <summary>
        /// Raised when the action starts and when it ends.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Returns whether the action is not running.
        /// </summary>
        public bool CanExecute(object parameter) => !m_running;

        /// <summary>
        /// Runs the action unless it is running already.
        /// </summary>
        public async void Execute(object parameter)
        {
            if (m_running)
            {
                return;
            }

            SetRunning(true);
            try
            {
                await m_execute();
            }
            finally
            {
                SetRunning(false);
            }
        }

        private void SetRunning(bool running)
        {
            m_running = running;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
