/*
 * Flag values for how code touches a collection; UpdatedContent (6) is bit 4 combined with
 * ModifyExistingContent (2).
 */
using System;

#pragma warning disable 1591

namespace RadiatorConnections.BL.Annotations
{
  [Flags]
  public enum CollectionAccessType
  {
    None = 0,
    Read = 1,
    ModifyExistingContent = 2,
    UpdatedContent = 6,
  }
}
