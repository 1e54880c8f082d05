// Mirror of the database record PressureRange.
using System;
using System.Collections.Generic;

namespace RenroTo.Models.OverridedMagiQpd
{
    public class PressureRange
    {
    }
}
