/*
 * Marker attribute with no members, usable once on a class, enum, interface or struct.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Struct, AllowMultiple = false)]
  public sealed class NoReorderAttribute : Attribute
  {
  }
}
