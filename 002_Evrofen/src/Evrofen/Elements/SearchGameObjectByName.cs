/*
 * Looks up a GameObject by name with GameObject.Find, using either a name sent to ExternalName or
 * the Name field when InternalName is pulsed. Result always reports whether something was found,
 * and on success the object follows on GameObj.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using UnityEngine;

    [ElementDefinition(Name = "SearchGameObjectByName", Path = "Utils/Search", Tooltip = "Search GameObject in a scene by the name", Color = "#FFEB04FF")]
    public class SearchGameObjectByName : Element
    {
        public string Name;

        public INPUT_POINT<string> ExternalName = new INPUT_POINT<string>();
        public INPUT_POINT InternalName = new INPUT_POINT();
        public OUTPUT_POINT<bool> Result = new OUTPUT_POINT<bool>();
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        public override void Constructor()
        {
            this.ExternalName.Handler = ExternalNameHandler;
            this.InternalName.Handler = InternalNameHandler;
        }

        void ExternalNameHandler(string value)
        {
            Search(value);
        }

        void InternalNameHandler()
        {
            Search(this.Name);
        }

        void Search(string name)
        {
            // Unity's Find returns only active objects, and a name containing '/' is treated as a
            // hierarchy path.
            GameObject element = GameObject.Find(name);

            this.Result.Execute(element != null);

            if(element != null)
            {
                this.GameObj.Execute(new VSObject(element));
            }
        }
    }
}
