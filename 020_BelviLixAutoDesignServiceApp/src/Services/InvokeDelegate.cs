/*
 * Declares a parameterless void delegate for passing invocable work.
 */
namespace BelviLix.AutoDesign.ServiceApp.Services
{
    public delegate void InvokeDelegate();
}
