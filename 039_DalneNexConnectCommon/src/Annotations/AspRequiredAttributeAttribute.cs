/*
 * Class attribute that can be repeated, each carrying one attribute-name string stored as given in
 * a read-only property.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class AspRequiredAttributeAttribute : Attribute
  {
    public AspRequiredAttributeAttribute([NotNull] string attribute)
    {
      this.Attribute = attribute;
    }

    [NotNull]
    public string Attribute { get; }
  }
}
