using System;

namespace SyveRia.Enums
{
    /// <summary>
    /// Where a new route runs relative to a reference path it follows.
    /// </summary>
    [Flags]
    public enum FollowPathPosition
    {
        None = 0,
        Center = 1,
        Middle = Center,
        Left = 2,
        Right = 4,
        Sides = Left | Right,
        Up = 8,
        Down = 16,
        Any = Center | Sides | Up | Down,
    }
}
