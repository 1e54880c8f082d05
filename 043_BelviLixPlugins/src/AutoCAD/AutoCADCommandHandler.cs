/*
 * Turns a ribbon button click into an AutoCAD command by typing the button's Name into the active
 * drawing's command line. The button therefore runs whatever command is registered under that
 * name.
 */
namespace BelviLix.Plugins.AutoCAD
{
    using System;
    using System.Windows;
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.Windows;
    using Microsoft.Win32;

    public class AutoCADCommandHandler : System.Windows.Input.ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (parameter is RibbonButton)
            {
                RibbonButton command = parameter as RibbonButton;
                return !string.IsNullOrEmpty(command.Name);
            }
            return false;
        }

        /// <summary>
        /// The empty accessors drop every subscriber, so no change notification is ever raised.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public void Execute(object parameter)
        {
            Autodesk.AutoCAD.ApplicationServices.Document docForOpenCommand = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (parameter is RibbonButton)
            {
                RibbonButton command = parameter as RibbonButton;
                if (docForOpenCommand != null)
                {
                    // The trailing space ends the command name as Enter would, and with no open
                    // document the click does nothing.
                    docForOpenCommand.SendStringToExecute(command.Name + " ", true, false, false);
                }
            }
        }
    }
}
