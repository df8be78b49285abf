// Stand-in for UnityEngine.RectTransformUtility (the Unity engine is not available here): whether a screen point falls
// on a rect, from the rect's world corners seen through the camera (none: a screen-space overlay, world = pixels).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            var r = rect.rect;
            if (r.width == 0f || r.height == 0f)
            {
                return false;
            }
            var local = new[] { new Vector2(r.x, r.y), new Vector2(r.x, r.y + r.height), new Vector2(r.x + r.width, r.y + r.height), new Vector2(r.x + r.width, r.y) };
            var corners = new Vector2[4];
            for (var i = 0; i < 4; i++)
            {
                var world = rect.TransformPoint(local[i]);
                corners[i] = cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);
            }
            // Inside the (convex) outline when the point is on the same side of all four edges.
            bool left = false, right = false;
            for (var i = 0; i < 4; i++)
            {
                var a = corners[i];
                var b = corners[(i + 1) % 4];
                var cross = (b.x - a.x) * (screenPoint.y - a.y) - (b.y - a.y) * (screenPoint.x - a.x);
                left |= cross > 0f;
                right |= cross < 0f;
            }
            return !(left && right);
        }
    }
}
