/*
 * Marker attribute with no members, allowed once per method or property.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
  public sealed class AspDataFieldsAttribute : Attribute
  {
  }
}
