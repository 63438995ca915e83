// Stand-in for Prism.Core (not served here): delegate commands.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        readonly Action _execute;
        public DelegateCommand(Action executeMethod) => _execute = executeMethod;
        /// <summary>
        /// Handlers are dropped here, unlike Prism, which keeps and raises them.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> _execute;
        public DelegateCommand(Action<T> executeMethod) => _execute = executeMethod;
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute((T)parameter);
    }
}
