/*
 * Declares four attributes that only carry metadata: a class attribute with name, path, tooltip
 * and color strings, two markers for fields and properties that hold no data, and a method
 * attribute with an integer order.
 */
using System;
using UnityEngine;

namespace Evrofen
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ElementDefinitionAttribute : Attribute
    {
        public string Name;
        public string Path;
        public string Tooltip;
        /// <summary>
        /// Color starts as an empty string, not null, and neither constructor sets it.
        /// </summary>
        public string Color = "";

        public ElementDefinitionAttribute() { }

        public ElementDefinitionAttribute(string name, string path, string tooltip)
        {
            Name = name;
            Path = path;
            Tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class ViewInDiagramAttribute : Attribute
    {

    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class HideInDiagramAttribute : Attribute
    {

    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class ExecuteOrderAttribute : Attribute
    {
        public int Order;
    }
}
