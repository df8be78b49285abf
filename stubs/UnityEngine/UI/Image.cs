// Stand-in for UnityEngine.UI.Image (the Unity engine is not available here): a sprite with its fill amount kept in
// [0, 1]; SetNativeSize sizes the rect to the sprite's pixels as on a canvas of 100 reference pixels per unit.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public override void SetNativeSize()
        {
            if (sprite != null)
            {
                var rect = (RectTransform)transform;
                rect.anchorMax = rect.anchorMin;
                rect.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height) * (100f / sprite.pixelsPerUnit);
            }
        }
    }
}
