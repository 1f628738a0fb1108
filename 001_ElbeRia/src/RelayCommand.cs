using System;
using System.Windows;
using System.Windows.Input;

internal sealed class RelayCommand<T> : ICommand
{
    private Action<T> executeHandler;
    private Func<T, bool> canExecuteHandler;

    #region Constructors
    /// <summary>
    /// Simple relay command that can bind Command to a button directly.
    /// </summary>        
    /// <param name="execute">the method to run.</param>
    /// <param name="canExecute">the method to use to verify the execution rights.</param>
    public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
    {
        if (execute == null)
        {
            throw new ArgumentNullException("The execute method can not be null");
        }

        this.SetExecuteHandler(execute);
        this.SetCanExecuteHandler(canExecute);
    }
    #endregion

    #region Properties

    public Action<T> GetExecute()
    {
        return executeHandler;
    }

    private void SetExecuteHandler(Action<T> handler)
    {
        executeHandler = handler;
    }

    public Func<T, bool> GetCanExecute()
    {
        return this.canExecuteHandler;
    }

    private void SetCanExecuteHandler(Func<T, bool> handler)
    {
        this.canExecuteHandler = handler;
    }

    #endregion

    #region ICommand Members

    /// <summary>
    /// Check to see if the method can execute
    /// </summary>
    /// <param name="parameter">param for can method</param>
    /// <returns>the result of the canexecute method</returns>
    public bool CanExecute(object parameter)
    {
        // A null canExecute means always executable. The cast is unchecked here: a wrong type
        // throws InvalidCastException, and null throws when T is a value type.
        return this.GetCanExecute() == null || this.GetCanExecute()((T)parameter);
    }

    /// <summary>
    /// Called when a change to execute state has happened
    /// </summary>
    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Runs the execute method
    /// </summary>
    /// <param name="parameter">param to send to execute</param>
    public void Execute(object parameter)
    {
        // Null passes the check, so for a value-type T the cast below still throws. Execute does
        // not consult CanExecute.
        if (parameter != null && !(parameter is T))
        {
            throw new InvalidCastException(String.Format("Cant cast {0} to {1}", parameter.GetType(), typeof(T)));
        }

        this.GetExecute()((T)parameter);
    }

    #endregion

}
