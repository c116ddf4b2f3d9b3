// Stand-in for Odin Inspector (Sirenix.OdinInspector): the game imports the namespace and uses nothing from it.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>Inspector attribute (the game imports the namespace; nothing in it is used).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ShowInInspectorAttribute : Attribute
    {
    }
}
