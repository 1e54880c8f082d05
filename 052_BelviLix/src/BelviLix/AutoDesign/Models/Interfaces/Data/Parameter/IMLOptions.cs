/*
 * MLMeta can be set to any object; MLEnabled is read-only.
 */
namespace BelviLix.AutoDesign.Models.Interfaces.Data.Parameter
{
    public interface IMLOptions
    {
        object MLMeta { get; set; }
        bool MLEnabled { get; }
    }
}
