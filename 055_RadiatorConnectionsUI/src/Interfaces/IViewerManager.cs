/*
 * Declares showing a viewer fed by a parameter provider, modal or not, and a closing event.
 */
using RadiatorConnections.UI.Enums;
using System;

namespace RadiatorConnections.UI.Interfaces
{
    public interface IViewerManager
    {                
        event EventHandler ViewerClosed;       
        void ShowViewer(IViewerParameterProvider vpp, UIMode mode, string title, bool showAsDialog);
    }
}
