/*
 * Attribute that can be applied several times to a class, each time pairing a tag name with a
 * control type. Both constructor arguments are stored unchanged in read-only properties.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class AspChildControlTypeAttribute : Attribute
  {
    public AspChildControlTypeAttribute([NotNull] string tagName, [NotNull] Type controlType)
    {
      this.TagName = tagName;
      this.ControlType = controlType;
    }

    [NotNull]
    public string TagName { get; }

    [NotNull]
    public Type ControlType { get; }
  }
}
