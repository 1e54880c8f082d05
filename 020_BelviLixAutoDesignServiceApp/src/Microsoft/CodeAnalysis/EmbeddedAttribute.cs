namespace Microsoft.CodeAnalysis
{
    using System;
    /// <summary>A polyfill type that is used to embed some source into output assemblies to make them self-sufficient.</summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
