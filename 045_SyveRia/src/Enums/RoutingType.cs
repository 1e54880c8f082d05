/*
 * Selects the routing algorithm. Numbering starts at 1, so the default value 0 names no member.
 */
using System;

namespace SyveRia.Enums
{
    public enum RoutingType
    {
        DivideToCells = 1,
        /// <summary>
        /// McRoutingOptions, Main and Manhattan are aliases, all equal to DivideToCells (1).
        /// </summary>
        McRoutingOptions = DivideToCells,
        Main = DivideToCells,
        Manhattan = DivideToCells,

        [Obsolete("Implementation is incomplete, use DivideToCells instead.")]
        DynamicPositions = 2,

        [Obsolete("Implementation might be incomplete, needs to be confirmed before using.")]
        DivideToCellsDynamic = 3,
    }
}
