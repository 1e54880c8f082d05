using System;

namespace SyveRia.Enums
{
    /// <summary>
    /// The angles a route may turn by.
    /// </summary>
    [Flags]
    public enum AllowedAngles
    {
        HVOnly = 1,
        Right = HVOnly,
        Only45 = 2,
    }
}
