/*
 * Method marker attribute flagged obsolete; its message points callers to ContractAnnotation with
 * "=> halt" instead.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
  [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
  public sealed class TerminatesProgramAttribute : Attribute
  {
  }
}
