// Mirror of the database record CGuidedVanes.
using System;
using System.Collections.Generic;

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CGuidedVanes
    {
    }
}
