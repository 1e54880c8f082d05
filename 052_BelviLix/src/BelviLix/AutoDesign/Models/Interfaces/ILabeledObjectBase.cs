/*
 * Base for objects identified by an Id and a Description.
 */
namespace BelviLix.AutoDesign.Models.Interfaces
{
    public interface ILabeledObjectBase
    {
        string Id { get; }
        string Description { get; }
    }
}
