// Stand-in for Zenject (the dependency-injection library), which cannot be had here: the game only imports the
// namespace (KapaInteractiveLogic.cs, MixerInteractiveGUILogic.cs); this attribute marks it and nothing calls it.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
    }
}
