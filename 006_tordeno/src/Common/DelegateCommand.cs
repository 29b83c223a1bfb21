/*
 * Wraps delegates as a WPF ICommand, so view models can bind an action and an optional enablement
 * test to controls.
 */
using System;
using System.Windows.Input;

namespace tordeno.Common
{
    public class DelegateCommand : ICommand
    {
        public Action<object> ExecuteCommand;
        public Func<object, bool> CanExecuteCommand;
        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// after its own input events instead of waiting for this class to raise the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }
        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            ExecuteCommand = execute;
            CanExecuteCommand = canExecute;
        }
        public bool CanExecute(object parameter)
        {
            // With no test supplied, the command is always enabled.
            return CanExecuteCommand == null || CanExecuteCommand(parameter);
        }
        public void Execute(object parameter)
        {
            ExecuteCommand(parameter);
        }
    }
}
