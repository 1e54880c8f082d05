/*
 * Parameter attribute, at most one per parameter, recording an AssertionConditionType value that
 * is fixed at construction and exposed read-only.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
  public sealed class AssertionConditionAttribute : Attribute
  {
    public AssertionConditionAttribute(AssertionConditionType conditionType)
    {
      this.ConditionType = conditionType;
    }

    public AssertionConditionType ConditionType { get; }
  }
}
