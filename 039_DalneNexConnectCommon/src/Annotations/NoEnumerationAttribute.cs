/*
 * Marker attribute with no members, allowed at most once on a parameter.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
  public sealed class NoEnumerationAttribute : Attribute
  {
  }
}
