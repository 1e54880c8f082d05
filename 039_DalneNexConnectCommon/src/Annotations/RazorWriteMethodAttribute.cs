/*
 * Marker attribute with no members, allowed at most once on a method.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
  public sealed class RazorWriteMethodAttribute : Attribute
  {
  }
}
