/*
 * Declares the handler signature for exit requests, carrying ExitRequestedEventArgs.
 */
using BelviLix.AutoDesign.ServiceApp.Models.Events;

namespace BelviLix.AutoDesign.ServiceApp.Interfaces.Services
{
    public delegate void ExitRequestedHandler(object sender, ExitRequestedEventArgs args);
}
