// Stand-in for UnityEngine.UI.Text (the Unity engine is not available here): keeps its string (never null) and font.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        private string _text = "";

        public Font font { get; set; }

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }
}
