// Stand-in for UnityEngine.Renderer and SkinnedMeshRenderer (the Unity engine is not available here): nothing is
// drawn; reading material or materials gives this renderer its own copies of its materials first, as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private List<Material> _instances = new List<Material>();
        private int _instancesOwner;

        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// Unlike Unity, this stub has no sharedMaterial or sharedMaterials, so every read through
        /// material or materials gives this renderer its own copies.
        /// </summary>
        public Material material
        {
            get { return _materials.Length == 0 ? null : Instance(0); }
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                for (var i = 0; i < _materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])_materials.Clone();
            }
            set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        private Material Instance(int index)
        {
            if (_instancesOwner != GetInstanceID())
            {
                _instances = new List<Material>();
                _instancesOwner = GetInstanceID();
            }
            var shared = _materials[index];
            if (shared == null || _instances.Contains(shared))
            {
                return shared;
            }
            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            _instances.Add(copy);
            _materials[index] = copy;
            return copy;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
