/*
 * Looks up GameObjects by tag, taking the tag from ExternalTag or from the Tag field when
 * InternalTag is pulsed. AllMatches sends every active match; otherwise only the first one Unity
 * returns is sent. In both cases Result is sent first, saying whether anything was found.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "SearchGameObjectByTag", Path = "Utils/Search", Tooltip = "Search GameObjects in scene by the tag", Color = "#FFEB04FF")]
    public class SearchGameObjectByTag : Element
    {
        public string Tag;
        public bool AllMatches;
          
        public INPUT_POINT<string> ExternalTag = new INPUT_POINT<string>();
        public INPUT_POINT InternalTag = new INPUT_POINT();
        public OUTPUT_POINT<bool> Result = new OUTPUT_POINT<bool>();
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        public override void Constructor()
        {
            this.ExternalTag.Handler = ExternalTagHandler;
            this.InternalTag.Handler = InternalTagHandler;
        }

        void ExternalTagHandler(string value)
        {
            Search(value);
        }

        void InternalTagHandler()
        {
            Search(this.Tag);
        }

        void Search(string tag)
        {
            if (this.AllMatches)
            {
                // Each match is wrapped in a new VSObject and sent separately, so downstream
                // elements run once per object; zero matches send only false.
                GameObject[] elements = GameObject.FindGameObjectsWithTag(tag);

                this.Result.Execute(elements.Length > 0);

                for (int i = 0; i < elements.Length; i++)
                {
                    this.GameObj.Execute(new VSObject(elements[i]));
                }
            }
            else
            {
                // Unity raises an exception for a tag that is not defined in the project, for this
                // call and for the one above.
                GameObject element = GameObject.FindGameObjectWithTag(tag);

                this.Result.Execute(element != null);

                if(element != null)
                    this.GameObj.Execute(new VSObject(element));
            }
        }
    }
}
