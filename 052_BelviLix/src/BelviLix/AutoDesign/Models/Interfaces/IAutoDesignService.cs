namespace BelviLix.AutoDesign.Models.Interfaces
{
    /// <summary>
    /// Single-operation contract: Solve takes the designer's state and returns the computed result;
    /// both are exchanged as interface types.
    /// </summary>
    public interface IAutoDesignService
    {
        /// <summary>
        /// <para xml:lang="en">The method solves autodesign.</para>
        /// </summary>
        /// <param name="parameter">
        /// <para xml:lang="en">AutoDesigner's state. - [IUnknown*]</para>
        /// </param>
        /// <returns>
        /// <para xml:lang="en">Returns autodesign result. - [IUnknown*]</para>
        /// </returns>
        IMADResult Solve(IMADParameter parameter);
    }
}
