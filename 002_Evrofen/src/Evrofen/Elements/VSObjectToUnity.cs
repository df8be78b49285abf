/*
 * Extracts a Unity object of the type picked in UnityType from a VSObject input and, when one is
 * found, passes it on through a typed output point. GetOutputPoints builds that point as an
 * OUTPUT_POINT of the picked type and returns it keyed by the UnityType name; CastValue later
 * switches on the same field and casts the stored point back to that type. Both switch statements
 * list the same seventeen types and must be kept in step, and UnityType must not change between
 * the two calls.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.AI;
using System.Collections.Generic;

namespace Evrofen.Elements
{

    [ElementDefinition(Name = "VSObjectToUnity", Path = @"Utils/Typecast", Tooltip = @"Get unity object from VSObject by type", Color = @"#FFEB04FF")]
    public class VSObjectToUnity : CastToTypeAbstract<VSObject>, IOutputPointParse
    {
        /// <summary>
        /// Chooses both the type CastValue extracts and the type of output point GetOutputPoints
        /// builds; its enum name becomes the output key.
        /// </summary>
        public UnityObjectType UnityType;

        /// <summary>
        /// Typed as object because its OUTPUT_POINT type argument depends on UnityType; stays null
        /// until GetOutputPoints creates it.
        /// </summary>
        private object _outputPoint = null;

        /// <summary>
        /// Dispatches on UnityType to the generic helper and returns true only when the VSObject
        /// yielded a non-null object of that type.
        /// </summary>
        protected override bool CastValue(VSObject value)
        {
            switch (UnityType)
            {
                case UnityObjectType.UnityGameObject:       return CastValueTo<GameObject>(value);
                case UnityObjectType.UnityTransform:        return CastValueTo<Transform>(value);
                case UnityObjectType.UnityRectTransform:    return CastValueTo<RectTransform>(value);
                case UnityObjectType.UnityCamera:           return CastValueTo<Camera>(value);
                case UnityObjectType.UnityLight:            return CastValueTo<Light>(value);
                case UnityObjectType.UnityCollider:         return CastValueTo<Collider>(value);
                case UnityObjectType.UnityCollider2D:       return CastValueTo<Collider2D>(value);
                case UnityObjectType.UnityRigidbody:        return CastValueTo<Rigidbody>(value);
                case UnityObjectType.UnityRigidbody2D:      return CastValueTo<Rigidbody2D>(value);
                case UnityObjectType.UnityAudioClip:        return CastValueTo<AudioClip>(value);
                case UnityObjectType.UnityAudioSource:      return CastValueTo<AudioSource>(value);
                case UnityObjectType.UnityAudioMixer:       return CastValueTo<AudioMixer>(value);
                case UnityObjectType.UnityTexture:          return CastValueTo<Texture>(value);
                case UnityObjectType.UnitySprite:           return CastValueTo<Sprite>(value);
                case UnityObjectType.UnitySpriteRenderer:   return CastValueTo<SpriteRenderer>(value);
                case UnityObjectType.UnityNavMeshAgent:     return CastValueTo<NavMeshAgent>(value);
                case UnityObjectType.UnityTextAsset:        return CastValueTo<TextAsset>(value);
            }

            // Any UnityType value outside the seventeen listed cases ends here, so the cast
            // reports failure and nothing is emitted.
            return false;
        }

        private bool CastValueTo<T>(VSObject value) where T : UnityEngine.Object
        {
            // A null result here counts as a failed cast.
            T castValue = value.Get<T>();

            if (castValue != null)
            {
                // With no point created yet nothing is emitted, but the method still returns true;
                // the cast expects the point to have been built for this same T.
                if (_outputPoint != null)
                    ((VSCore.OUTPUT_POINT<T>)_outputPoint).Execute(castValue);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a one-entry dictionary, for example key "UnityCamera" mapped to an
        /// OUTPUT_POINT&lt;Camera&gt; when UnityType is UnityCamera.
        /// </summary>
        public Dictionary<string, object> GetOutputPoints()
        {
            Dictionary<string, object> outputPoints = new Dictionary<string, object>();

            switch (UnityType)
            {
                case UnityObjectType.UnityGameObject:       CreateOutputPoint<GameObject>();       break;
                case UnityObjectType.UnityTransform:        CreateOutputPoint<Transform>();        break;
                case UnityObjectType.UnityRectTransform:    CreateOutputPoint<RectTransform>();    break;
                case UnityObjectType.UnityCamera:           CreateOutputPoint<Camera>();           break;
                case UnityObjectType.UnityLight:            CreateOutputPoint<Light>();            break;
                case UnityObjectType.UnityCollider:         CreateOutputPoint<Collider>();         break;
                case UnityObjectType.UnityCollider2D:       CreateOutputPoint<Collider2D>();       break;
                case UnityObjectType.UnityRigidbody:        CreateOutputPoint<Rigidbody>();        break;
                case UnityObjectType.UnityRigidbody2D:      CreateOutputPoint<Rigidbody2D>();      break;
                case UnityObjectType.UnityAudioClip:        CreateOutputPoint<AudioClip>();        break;
                case UnityObjectType.UnityAudioSource:      CreateOutputPoint<AudioSource>();      break;
                case UnityObjectType.UnityAudioMixer:       CreateOutputPoint<AudioMixer>();       break;
                case UnityObjectType.UnityTexture:          CreateOutputPoint<Texture>();          break;
                case UnityObjectType.UnitySprite:           CreateOutputPoint<Sprite>();           break;
                case UnityObjectType.UnitySpriteRenderer:   CreateOutputPoint<SpriteRenderer>();   break;
                case UnityObjectType.UnityNavMeshAgent:     CreateOutputPoint<NavMeshAgent>();     break;
                case UnityObjectType.UnityTextAsset:        CreateOutputPoint<TextAsset>();        break;
            }

            // For an unlisted UnityType no point is created, so the entry holds whatever
            // _outputPoint held before, possibly null; the dictionary is new, so Add cannot hit a
            // duplicate key.
            outputPoints.Add(UnityType.ToString(), _outputPoint);

            return outputPoints;
        }

        /// <summary>
        /// Replaces _outputPoint only when it is absent or of another type, so repeated calls with
        /// the same UnityType keep the same instance.
        /// </summary>
        private void CreateOutputPoint<T>() where T : UnityEngine.Object
        {
            if (_outputPoint == null || _outputPoint as VSCore.OUTPUT_POINT<T> == null)
                _outputPoint = new VSCore.OUTPUT_POINT<T>();
        }
    }

}
