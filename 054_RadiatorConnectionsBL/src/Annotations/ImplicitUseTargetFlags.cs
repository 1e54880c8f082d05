/*
 * Flag values for where an implicit use applies; WithMembers combines Itself and Members into 3.
 */
using System;

#pragma warning disable 1591

namespace RadiatorConnections.BL.Annotations
{
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = Itself,
    Itself = 1,
    Members = 2,
    WithMembers = Itself | Members,
    WithInheritors = 4,
  }
}
