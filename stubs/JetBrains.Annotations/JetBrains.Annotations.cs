// Stand-in for JetBrains.Annotations: the code annotation attribute the game uses.
using System;

namespace JetBrains.Annotations
{
    /// <summary>Marks a value that may be null (no effect at run time).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}
