/*
 * Serializable two-float vector that converts implicitly to and from UnityEngine.Vector2, copying
 * x and y unchanged.
 */
using System;
using UnityEngine;

namespace Evrofen
{
    [Serializable]
    public struct VSEVector2
    {
        public float x;
        public float y;

        public static implicit operator VSEVector2(Vector2 v)
        {
            return new VSEVector2 { x = v.x, y = v.y };
        }
        public static implicit operator Vector2(VSEVector2 v)
        {
            return new Vector2 { x = v.x, y = v.y };
        }
    }
}
