/*
 * Assembly attribute that can be repeated, pairing a type string with a field-name string; both
 * are captured at construction and cannot change afterwards.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorInjectionAttribute : Attribute
  {
    public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName)
    {
      this.Type = type;
      this.FieldName = fieldName;
    }

    [NotNull]
    public string Type { get; }

    [NotNull]
    public string FieldName { get; }
  }
}
