/*
 * On Awake, moves the object to the position set for the aspect ratio nearest the current screen.
 * The choice is made from the Inspector list plus an added default entry. When the screen exactly
 * matches DefaultAspect, or the nearest entry is that default, the transform keeps its placed
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

public class PositionSetupByResolution : MonoBehaviour
{
    [System.Serializable]
    public class AspectData
    {
        [HideInInspector]
        public bool IsDefault = false;
        [SerializeField]
        private Vector2 _aspect;

        /// <summary>
        /// The ratio is computed on first read of Aspect and then reused; for example 16 by 9 gives
        /// about 1.778.
        /// </summary>
        private float? _aspectValue = null;

        public Vector3 Position = Vector3.zero;
        public bool IsLocal = true;

        public AspectData(Vector2 aspect)
        {
            _aspect = aspect;
            IsDefault = true;
        }

        public float Aspect
        {
            get
            {
                if (!_aspectValue.HasValue)
                {
                    _aspectValue = _aspect.x / _aspect.y;
                }
                return _aspectValue.Value;
            }
        }
    }

    public Vector2 DefaultAspect = new Vector2(4, 3);
    public List<AspectData> Aspects = new List<AspectData>();

    void Awake()
    {
        // The default entry goes last, and the loop below replaces the best match only on a
        // strictly smaller difference, so a listed entry at the same distance wins over the
        // default.
        Aspects.Add(new AspectData(DefaultAspect));

        var aspect = GetNearestAspect();
        if (aspect == null)
            return;

        if (!aspect.IsDefault)
        {
            if (aspect.IsLocal)
            {
                transform.localPosition = aspect.Position;
            }
            else
            {
                transform.position = aspect.Position;
            }
        }
    }

    AspectData GetNearestAspect()
    {
        var current = (float)Screen.width / (float)Screen.height;
        var origin = DefaultAspect.x / DefaultAspect.y;
        // Exact float comparison: only a ratio equal to the default's skips the search.
        if (current == origin)
            return null;

        // Example: a 1920 by 1080 screen (1.778) with entries for 16:9 and 18:9 plus the 4:3
        // default picks 16:9, with a difference near zero.
        var diff = float.MaxValue;
        var nearestAspect = Aspects[0];
        for (int i = 0; i < Aspects.Count; i++)
        {
            var aspect = Aspects[i];
            var currentDiff = Mathf.Abs(current - aspect.Aspect);
            if (currentDiff < diff)
            {
                diff = currentDiff;
                nearestAspect = aspect;
            }
        }
        return nearestAspect;
    }
}
