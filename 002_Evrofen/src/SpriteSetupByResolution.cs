/*
 * On Start, gives the SpriteRenderer the sprite of the first entry matching the exact screen size.
 * An entry with IncludeAspectRatio can also match on the same aspect ratio. If no entry matches,
 * the sprite comes from the entry at index Default.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteSetupByResolution : MonoBehaviour
{
    [System.Serializable]
    public class ResolutionData
    {
        public int Width;    
        public int Height;
        public bool IncludeAspectRatio;
        public Sprite SpriteLink;
    }
    public int Default;
    public List<ResolutionData> SpriteByResolution = new List<ResolutionData>();

	void Start ()
    {
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        // The first match wins, so list order matters. The ratio test is exact float equality: a
        // 1280 by 720 entry matches a 1920 by 1080 screen only if both quotients round to the same
        // float.
        foreach (var res in SpriteByResolution)
            if ((Screen.width == res.Width && Screen.height == res.Height) ||
                (res.IncludeAspectRatio && (aspectRatio == (float)res.Width / res.Height)))
            {
                spriteRenderer.sprite = res.SpriteLink;
                return;
            }

        // Default must be a valid index into SpriteByResolution, otherwise this throws
        // ArgumentOutOfRangeException.
        spriteRenderer.sprite = SpriteByResolution[Default].SpriteLink;
	}
}
