/*
 * Marker attribute with no members, allowed at most once on a class.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
  public sealed class XamlItemsControlAttribute : Attribute
  {
  }
}
