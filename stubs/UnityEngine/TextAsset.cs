// Stand-in for UnityEngine.TextAsset (the Unity engine is not available here): an asset holding bytes or text.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text);
        }

        /// <summary>Not a Unity constructor: the host makes a binary asset (a saved diagram) from its bytes.</summary>
        public TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
