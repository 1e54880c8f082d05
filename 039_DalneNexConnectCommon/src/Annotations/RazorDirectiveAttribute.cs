/*
 * Assembly-level attribute that can be repeated, holding one directive string passed to the
 * constructor and exposed read-only.
 */
using System;

namespace DalneNex.Connect.Common.Annotations
{
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class RazorDirectiveAttribute : Attribute
  {
    public RazorDirectiveAttribute([NotNull] string directive)
    {
      this.Directive = directive;
    }

    [NotNull]
    public string Directive { get; }
  }
}
