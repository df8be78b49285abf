using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Evrofen.Elements
{
    /// <summary>
    /// Serializable holder for a component type name, resolved to the type when a component is added.
    /// </summary>
    [Serializable]
    public class ComponentNameDefinition : IWrapperData
    {
        public string Name;

        /// <summary>
        /// The loaded type whose full name, or else short name, is Name and which is a Component; null if none.
        /// </summary>
        public Type GetComponentType()
        {
            var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                .Where(t => typeof(UnityEngine.Component).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            return types.FirstOrDefault(t => t.FullName == Name) ?? types.FirstOrDefault(t => t.Name == Name);
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public KeyValuePair<string, string> GetInfo()
        {
            return new KeyValuePair<string, string>("Component", Name);
        }
    }
}
