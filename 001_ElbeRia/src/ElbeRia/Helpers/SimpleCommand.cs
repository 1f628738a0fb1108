using System;

using System.Windows;
using System.Windows.Input;


namespace ElbeRia.Helpers
{
    public delegate bool CanExecuteDelegate(object parameter);
    public delegate void ExecuteDelegate(object parameter);

    /// <summary>
    /// Assign anonymous methods to be checked and executed. E.g.:
    /// var cmd = new SimpleCommand(){
    ///   OnCanExecute = delegate {
    ///     return true;
    ///   },
    ///   OnExecute = delegate {
    ///     // do something
    ///   }
    /// };
    /// </summary>
    public class SimpleCommand : ICommand
    {
        public CanExecuteDelegate OnCanExecute;
        public ExecuteDelegate OnExecute;

        public SimpleCommand() {
        }

        /// <summary>
        /// Both delegates must be assigned before the command is bound, since CanExecute and
        /// Execute call them directly and throw if either is unset.
        /// </summary>
        public bool CanExecute(object parameter) {
            return OnCanExecute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter) {
            OnExecute(parameter);
        }
    }
}
