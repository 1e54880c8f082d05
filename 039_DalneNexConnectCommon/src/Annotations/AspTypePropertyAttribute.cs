/*
 * Property attribute holding one flag, CreateConstructorReferences, fixed by the constructor;
 * AllowMultiple keeps its default of false.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class AspTypePropertyAttribute : Attribute
  {
    public AspTypePropertyAttribute(bool createConstructorReferences)
    {
      this.CreateConstructorReferences = createConstructorReferences;
    }

    public bool CreateConstructorReferences { get; }
  }
}
