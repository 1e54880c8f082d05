/*
 * Lets a ribbon button run an AutoCAD command by sending the text of its CommandParameter to the
 * active drawing.
 */
using System;
using System.Windows.Input;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DalneNex.Connect.AutoCAD
{
    /// <summary>Runs the command a Connect ribbon button names in its CommandParameter.</summary>
    public class AutoCADCommandHandler : ICommand
    {
        /// <summary>
        /// Adding or removing a handler does nothing, so the event never fires.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return parameter is RibbonButton button && !string.IsNullOrEmpty(button.CommandParameter as string);
        }

        public void Execute(object parameter)
        {
            // The trailing space ends the command string as Enter would. Nothing is sent when no
            // document is active.
            if (CanExecute(parameter))
                Application.DocumentManager.MdiActiveDocument?.SendStringToExecute((string)((RibbonButton)parameter).CommandParameter + " ", true, false, false);
        }
    }
}
