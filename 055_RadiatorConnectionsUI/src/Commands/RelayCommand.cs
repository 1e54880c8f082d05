/*
 * Adapts two delegates to WPF's ICommand: CanExecute passes the parameter to the check delegate
 * and Execute passes it to the execute delegate.
 */
using System;
using System.Windows.Input;

namespace RadiatorConnections.UI.Commands
{
    public class RelayCommand : ICommand
    {
        #region Fields        

        private CheckMethod check;
        private ExecuteMethod execute;

        #endregion

        #region Constructors        

        /// <summary>
        /// Supplies a check that ignores its parameter and returns true, so a command built this
        /// way is always enabled.
        /// </summary>
        public RelayCommand(ExecuteMethod execute) : this(_ => { return true; } , execute)
        {
        }

        public RelayCommand(CheckMethod check, ExecuteMethod execute)
        {
            this.check = check;
            this.execute = execute;
        }

        #endregion

        #region Methods

        public bool CanExecute(object parameter)
        {
            return check(parameter);
        }        

        /// <summary>
        /// Nothing raises CanExecuteChanged on its own; callers invoke this when the check's result
        /// may have changed, so bound controls query CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }

        #endregion

        #region Events

        public event EventHandler CanExecuteChanged;

        #endregion

        #region Delegate

        public delegate bool CheckMethod(object parameter);
        public delegate void ExecuteMethod(object parameter);

        public void Execute(object parameter)
        {
            execute(parameter);
        }


        #endregion
    }
}
