/*
 * Finds the loaded assembly that defines the type Evrofen.EvrofenAssemblyInfo by scanning every
 * assembly in the current application domain, then caches it.
 */
using System;
using System.Reflection;

namespace Evrofen
{
	public class AssemblyHelper
	{
        private static Assembly _evrofenAssembly;

        public static Assembly EvrofenAssembly
        {
            get
            {
                // A null result is not cached, so each read scans again until such an assembly is
                // loaded.
                if (_evrofenAssembly == null)
                {
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    for (int i = 0; i < assemblies.Length; i++)
                    {
                        //通过类型名查找
                        Type t = assemblies[i].GetType("Evrofen.EvrofenAssemblyInfo");
                        if (t != null)
                        {
                            _evrofenAssembly = assemblies[i];
                            break;
                        }
                    }
                }
                return _evrofenAssembly;
            }
            // Assigning null clears the cache, and the next read scans again.
            set
            {
                _evrofenAssembly = value;
            }
        }
    }
}
