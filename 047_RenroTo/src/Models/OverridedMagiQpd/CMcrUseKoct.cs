// Mirror of the database record CMcrUseKoct.
using System;
using System.Collections.Generic;

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrUseKoct
    {
    }
}
