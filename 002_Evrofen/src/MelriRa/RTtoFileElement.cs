/*
 * When SaveRT fires, copies the main camera's target render texture into a new Texture2D and
 * encodes it as PNG. It writes the file under Application.dataPath, with the name built from Path
 * and FileName through Fmt.
 */
using System.IO;

using Evrofen;
using DorvoRix;

using UnityEngine;

namespace MelriRa
{
    [Evrofen.ElementDefinition("Save RT to File", "_MelriRa/Common/Utils/Camera", "save rendertexture to file")]
    public class RTtoFileElement : Element
    {
        public INPUT_POINT SaveRT = new INPUT_POINT();
        public VARIABLE_LINK<string> FileName = new VARIABLE_LINK<string>();
        public string Path;
        
        public override void Constructor()
        {
            SaveRT.Handler = delegate ()
            {
                RenderTexture rt = Camera.main.targetTexture;
                // ReadPixels reads from RenderTexture.active, so the current active texture is
                // kept here and restored after the file is written.
                RenderTexture tempRT= RenderTexture.active;
                Texture2D tex = new Texture2D(rt.width, rt.height);
                RenderTexture.active = rt;
                tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
                tex.Apply();
                byte[] png = tex.EncodeToPNG();
                File.WriteAllBytes(System.IO.Path.Combine(Application.dataPath, Path.Fmt(FileName.Value)), png);
                RenderTexture.active = tempRT;
                // The temporary texture is destroyed after each save, because a new one is created
                // on every SaveRT.
                GameObject.Destroy(tex);
            };
        }
    }
}
