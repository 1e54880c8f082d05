/*
 * Marker attribute with no members, allowed at most once on a property.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
  public sealed class AspMethodPropertyAttribute : Attribute
  {
  }
}
