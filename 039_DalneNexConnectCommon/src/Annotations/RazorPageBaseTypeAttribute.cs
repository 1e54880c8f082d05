/*
 * Assembly attribute that can be repeated, naming a base type and optionally a page name. The
 * one-argument constructor leaves PageName null, while the two-argument constructor stores it as
 * given.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorPageBaseTypeAttribute : Attribute
  {
    public RazorPageBaseTypeAttribute([NotNull] string baseType)
    {
      this.BaseType = baseType;
    }

    public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName)
    {
      this.BaseType = baseType;
      this.PageName = pageName;
    }

    [NotNull]
    public string BaseType { get; }

    [CanBeNull]
    public string PageName { get; }
  }
}
