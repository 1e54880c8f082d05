/*
 * Obsolete software target choice, with Any as zero and two named targets.
 */
using System;

namespace DalneNex.API.Domain.Enumerations
{
    [Obsolete]
    public enum SoftwareType
    {
        Any = 0,
        Autocad = 1,
        Revit = 2
    }
}
