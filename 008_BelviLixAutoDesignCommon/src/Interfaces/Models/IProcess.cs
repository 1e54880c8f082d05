/*
 * A process with an id that can report whether it is alive and can be shut down.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Models
{
    public interface IProcess : IAlive
    {
        string Id { get; }
        void ShutDown();
    }
}
