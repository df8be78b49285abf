/*
 * Swaps the material of objects that block the line from the target object to the main camera, and
 * puts the old material back once they stop blocking it. On each FixedUpdate call while _inWork is
 * set, it first restores objects the ray no longer hits, then replaces the materials of newly hit
 * ones. Stop and Resume toggle _inWork, and Constructor seeds it from StartImmediately.
 */
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "AutoHideSceneObjects", Path = "GamePlay/Logics", Tooltip = "Automatic hiding of objects between the camera and the target", Color = "#FFEB04FF")]
    public class AutoHideSceneObjects : VSObjectAbstract<GameObject>
    {
        public LayerMask ReplacementLayer;

        [Tooltip("The material must be transparent")]
        public VSObject ReplacementMaterial;

        public INPUT_POINT Stop = new INPUT_POINT();
        public INPUT_POINT Resume = new INPUT_POINT();
        [ViewInDiagram]
        public bool StartImmediately = true;

        private bool _inWork;

        /// <summary>
        /// Maps each object that shows a replacement to the material it had before; an object is a
        /// key only while its renderer holds a replacement.
        /// </summary>
        private Dictionary<GameObject, Material> _hiddenObjects = new Dictionary<GameObject, Material>();

        public override void Constructor()
        {
            _inWork = StartImmediately;
            
            Stop.Handler = StopHandler;
            Resume.Handler = ResumeHandler;


        }
        
        private void StopHandler()
        {
            _inWork = false;
        }
        
        private void ResumeHandler()
        {
            _inWork = true;
        }

        void FixedUpdate()
        {
            if (_inWork == false)
            {
                return;
            }
            
            DoActionAfterValidation(() =>
            {
                // The ray runs from the target toward the camera and is as long as the distance
                // between them, so only ReplacementLayer colliders lying between the two are hit.
                RaycastHit[] hits = Physics.RaycastAll(unityObject.transform.position,
                    Camera.main.transform.position - unityObject.transform.position,
                    Vector3.Distance(unityObject.transform.position, Camera.main.transform.position),
                    ReplacementLayer.value);

                // Keys to drop are collected here because _hiddenObjects cannot be changed while
                // its Keys are being enumerated.
                List<GameObject> gameObjects = new List<GameObject>();
                
                foreach (var val in _hiddenObjects.Keys)
                {
                    bool inList = false;

                    foreach (var hit in hits)
                    {
                        if (hit.collider.gameObject == val)
                        {
                            inList = true;
                            break;
                        }
                    }
                
                    if (inList == true)
                    {
                        continue;
                    }
                
                    var renderer = val.GetComponent<Renderer>();
                
                    renderer.material = _hiddenObjects[val];
                    
                    gameObjects.Add(val);
                }
            
                for (int i = 0; i < gameObjects.Count; i++)
                {
                    _hiddenObjects.Remove(gameObjects[i]);
                }
            
                // This runs after the restore pass. Objects already in _hiddenObjects are skipped,
                // so a replacement is never applied over another one and the saved original
                // material is never overwritten.
                for (int i = 0; i < hits.Length; i++)
                {
                    var hit = hits[i];
                    var temp = hit.collider.gameObject;
                
                    if (LayerInLayerMask(temp.layer, ReplacementLayer) && _hiddenObjects.ContainsKey(hit.collider.gameObject) == false)
                    {
                        var renderer = temp.GetComponent<Renderer>();
                    
                        var texture = renderer.material.mainTexture;
                        _hiddenObjects.Add(temp, renderer.material);
                    
                        // Each hidden object gets its own new copy, so setting mainTexture on one
                        // copy leaves the other hidden objects unchanged.
                        Material mat = new Material(ReplacementMaterial.Get<Material>());
                        mat.mainTexture = texture;

                        renderer.material = mat;
                    }
                }
            });
        }

        /// <summary>
        /// True when the bit for layer is already set in layerMask: layer 3 with mask 8 gives 8 | 8
        /// = 8, so true; layer 2 gives 8 | 4 = 12, which is not 8, so false.
        /// </summary>
        bool LayerInLayerMask(int layer, LayerMask layerMask)
        {
            return layerMask == (layerMask | (1 << layer));
        }
    }
}
