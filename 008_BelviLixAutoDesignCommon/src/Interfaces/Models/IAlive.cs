/*
 * Reports whether something is still running; IProcess extends this.
 */
namespace BelviLix.AutoDesign.Common.Interfaces.Models
{
    public interface IAlive
    {
        bool IsAlive { get; }
    }
}
