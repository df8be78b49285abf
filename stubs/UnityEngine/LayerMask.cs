// Stand-in for UnityEngine.LayerMask (the Unity engine is not available here): a bit per layer, stored as Unity stores
// it (m_Bits); the built-in layer names map to their indices.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        [SerializeField] private uint m_Bits;

        private static readonly string[] BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value
        {
            get { return (int)m_Bits; }
            set { m_Bits = (uint)value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int mask)
        {
            return new LayerMask { value = mask };
        }

        public static int NameToLayer(string layerName)
        {
            var index = Array.IndexOf(BuiltinLayers, layerName);
            return string.IsNullOrEmpty(layerName) ? -1 : index;
        }
    }
}
