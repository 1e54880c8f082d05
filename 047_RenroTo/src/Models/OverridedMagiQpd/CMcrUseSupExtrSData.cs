// Mirror of the database record CMcrUseSupExtrSData.
using System;
using System.Collections.Generic;

namespace RenroTo.Models.OverridedMagiQpd
{
    public class CMcrUseSupExtrSData
    {
    }
}
