/*
 * Processing states of a model; the explicit values keep the stored numbers fixed even if members
 * are reordered.
 */
namespace UnderfloorHeating.Common.Models
{
    public enum ModelStatus
    {
        Created = 0,

        InProgress = 1,

        Handled = 2,

        Deleted = 3,

        Failed = 4,
    }
}
