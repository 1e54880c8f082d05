/*
 * Flag values for kinds of implicit use; Default combines Access, Assign and
 * InstantiatedWithFixedConstructorSignature into the value 7.
 */
using System;

#pragma warning disable 1591

namespace RadiatorConnections.BL.Annotations
{
  [Flags]
  public enum ImplicitUseKindFlags
  {
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
  }
}
