// Mirror of the database record CConstPressureValve.
using System;
using System.Collections.Generic;

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CConstPressureValve
    {
    }
}
