/*
 * Wraps a delegate as an ICommand for bindings. The generic form casts the command parameter to T
 * and runs the action, and the non-generic form ignores the parameter. CanExecute is always true
 * and CanExecuteChanged is never raised.
 */
using System;
using System.Windows.Input;

namespace DeepL.ViewModels.Helper
{
    public class SimpleCommand : SimpleCommand<object>
    {
        public SimpleCommand(Action execute)
            : base(_ => execute())
        {
        }
    }

    public class SimpleCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public SimpleCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute((T)parameter);
    }
}
