/*
 * Wraps a check delegate and an execute delegate as a WPF ICommand, passing the command parameter
 * unchanged to each; the single-delegate constructor supplies a check that always returns true.
 */
using System;
using System.Windows.Input;

namespace BelviLix.AutoDesign.ServiceApp.Commands
{
    public class RelayCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private readonly CheckMethod check;
        private readonly ExecuteMethod execute;

        public delegate bool CheckMethod(object parameter);

        public delegate void ExecuteMethod(object parameter);

        public RelayCommand(ExecuteMethod execute) : this(_ => true, execute)
        {
        }

        public RelayCommand(CheckMethod check, ExecuteMethod execute)
        {
            this.check = check;
            this.execute = execute;
        }

        public bool CanExecute(object parameter) => check(parameter);

        /// <summary>
        /// CanExecuteChanged is raised only here, so callers must call this after the inputs of the
        /// check change, or bound controls keep their old enabled state.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, new EventArgs());

        public void Execute(object parameter) => execute(parameter);
    }
}
