// Stand-in for the Unity engine: the attributes that the scripts put on their classes and fields.
using System;

namespace UnityEngine
{
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    /// <summary>Makes a private field serialized, so Instantiate copies it.</summary>
    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }

    public class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName)
        {
            menuItem = itemName;
        }
    }

    /// <summary>AddComponent adds the required components first.</summary>
    public class RequireComponent : Attribute
    {
        public readonly Type[] types;

        public RequireComponent(params Type[] types)
        {
            this.types = types;
        }
    }
}
