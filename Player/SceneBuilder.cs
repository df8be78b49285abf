using System;
using System.Collections.Generic;
using DorvoRix;
using Evrofen.Elements;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// What the Unity editor leaves in a scene, made by code: GameObjects with their components, the object links that
    /// elements name as VSObjects, and a diagram whose elements and links are added with DiagramStorage's own API.
    /// </summary>
    public class SceneBuilder
    {
        public readonly DiagramStorage Diagram;
        public readonly List<DiagramController.ObjectLinkData> Links = new List<DiagramController.ObjectLinkData>();

        public SceneBuilder(string diagramName)
        {
            Diagram = FirstScene.NewDiagram(diagramName);
        }

        /// <summary>Registers an object in the controller's object links; the result is the VSObject to put in settings.</summary>
        public object Link(UnityEngine.Object obj)
        {
            var id = Guid.NewGuid().ToString();
            Links.Add(new DiagramController.ObjectLinkData { Obj = obj, Id = id });
            return new { Id = id };
        }

        /// <summary>A GameObject under the parent (inactive when asked) with the components given.</summary>
        public static GameObject Object(string name, Transform parent, bool active, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>A button with its image and a label, as a uGUI button is made in the editor.</summary>
        public static GameObject Button(string name, Transform parent)
        {
            var go = Object(name, parent, true, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
            Object("Text", go.transform, true, typeof(UnityEngine.UI.Text));
            return go;
        }

        /// <summary>A button whose label shows the localized text of that tag.</summary>
        public GameObject Button(string name, Transform parent, string tag)
        {
            var go = Button(name, parent);
            LocalizedText(go.transform.Find("Text").gameObject, tag);
            return go;
        }

        /// <summary>A text widget; with a tag its text follows the localization.</summary>
        public GameObject Text(string name, Transform parent, string tag = null)
        {
            var go = Object(name, parent, true, typeof(RectTransform), typeof(UnityEngine.UI.Text));
            if (tag != null)
            {
                LocalizedText(go, tag);
            }
            return go;
        }

        /// <summary>A toggle with its label.</summary>
        public static GameObject Toggle(string name, Transform parent)
        {
            var go = Object(name, parent, true, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Toggle));
            Object("Text", go.transform, true, typeof(UnityEngine.UI.Text));
            return go;
        }

        /// <summary>A ScrollSnap carousel, paged through its content by the two buttons; the result is the content.</summary>
        public static Transform Carousel(string name, Transform parent, GameObject previous, GameObject next)
        {
            var go = Object(name, parent, true, typeof(RectTransform), typeof(UnityEngine.UI.ScrollRect), typeof(UnityEngine.UI.Extensions.ScrollSnap));
            var content = Object("Content", go.transform, true, typeof(RectTransform));
            go.GetComponent<UnityEngine.UI.ScrollRect>().content = content.GetComponent<RectTransform>();
            var snap = go.GetComponent<UnityEngine.UI.Extensions.ScrollSnap>();
            snap.prevButton = previous.GetComponent<UnityEngine.UI.Button>();
            snap.nextButton = next.GetComponent<UnityEngine.UI.Button>();
            return content.transform;
        }

        /// <summary>A window: a panel with the CanvasGroup that AbstractWindowElement fades; transparent and closed to input until opened.</summary>
        public static GameObject Window(string name, Transform parent)
        {
            var go = Object(name, parent, true, typeof(RectTransform), typeof(CanvasGroup));
            var group = go.GetComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            return go;
        }

        public string Add(Type elementType, object settings = null)
        {
            return Diagram.Elements.AddElement(elementType.FullName, Vector2.zero, ElementJson(elementType, settings)).Id;
        }

        /// <summary>
        /// The element's settings as the editor saves them: every serialized field of a new element (a serializable
        /// class field is saved as an instance, never as null), with the given settings over them.
        /// </summary>
        public static string ElementJson(Type elementType, object settings)
        {
            var json = JObject.Parse(JsonUtility.ToJson(Activator.CreateInstance(elementType, true)));
            json.Merge(JObject.FromObject(settings ?? new { }), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            return json.ToString(Formatting.None);
        }

        /// <summary>A LocalizeText element on the text, linked through a VSObject variable as the editor wires it.</summary>
        public void LocalizedText(GameObject text, string tag)
        {
            var variable = Add(typeof(VariableVSObject), new { _value = Link(text) });
            var element = Add(typeof(LocalizeTextElement), new { LocalizationParameter = new { IsUsed = true, Tag = tag } });
            Diagram.Links.AddLink(element, variable, "UnityObject");
        }

        public void Connect(string source, string output, string target, string input, int callOrder = -1)
        {
            var link = Diagram.Links.AddLink(source, target, output, input);
            if (callOrder >= 0)
            {
                Diagram.Links.ModifyLinkByDiagram(link.Id, callOrder);
            }
        }

        public DiagramController Load()
        {
            return FirstScene.Load(Links, Diagram);
        }

        /// <summary>The camera and event system that every scene of the game holds, and its UI canvas with its scaler.</summary>
        public static Transform Canvas()
        {
            var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            camera.transform.position = new Vector3(0f, 0f, -10f);
            EventSystem.current = new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();
            return Object("Canvas", null, true, typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler)).transform;
        }
    }
}
