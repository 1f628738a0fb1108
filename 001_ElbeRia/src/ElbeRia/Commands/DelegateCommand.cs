/*
 * Wraps a parameterless action, and optionally a predicate, as an ICommand for bindings; both
 * CanExecute and Execute ignore the command parameter.
 */
using System;
using System.Windows.Input;

namespace ElbeRia.Commands
{
    /// <summary>
    /// Command running an action; without a can-execute function it can always execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // The predicate runs again on every query, so its answer follows current state.
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            // The constructor does not check for null, so a null action fails only here, when the
            // command runs.
            execute();
        }
    }
}
