/*
 * Serializable model of one diagram: three identity strings plus separate stores for elements,
 * links and groups, each a list of records looked up by Id. Lookups scan the list for the first
 * record with a matching Id. Every Modify method returns quietly when no record matches. Links
 * name their elements by string, and elements name their group by string. Deleting an element or a
 * group here never touches the records that refer to it.
 */
using System;
using System.Collections.Generic;
using Evrofen;
using UnityEngine;

namespace DorvoRix
{
    [Serializable]
    public class DiagramStorage
    {
        public string Id = string.Empty;
        public string Name = string.Empty;
        public string SceneName = string.Empty;

        public ElementsStorage Elements = new ElementsStorage();
        public LinksStorage    Links    = new LinksStorage   ();
        public GroupsStorage   Groups   = new GroupsStorage  ();


        /// <summary>
        /// The 'as' cast yields null instead of throwing when Serialization returns nothing or an
        /// object of another type.
        /// </summary>
        public static DiagramStorage LoadDiagram(string path, string fileName)
        {
            return Serialization.Deserialize(path, fileName) as DiagramStorage;
        }

        /// <summary>
        /// Same null-on-mismatch rule as the path overload, but it reads a TextAsset.
        /// </summary>
        public static DiagramStorage LoadDiagram(TextAsset textAsset)
        {
            return Serialization.Deserialize(textAsset) as DiagramStorage;
        }

        /// <summary>
        /// Cuts everything before the first "Assets" in fileName, e.g.
        /// "C:/Game/Assets/Diagrams/a.json" gives "Assets/Diagrams/a.json". The match is
        /// case-sensitive and takes the first occurrence, so "C:/Assets/Proj/Assets/x" gives
        /// "Assets/Proj/Assets/x". fileName must contain "Assets", because IndexOf returns -1
        /// otherwise and Substring(-1) throws ArgumentOutOfRangeException.
        /// </summary>
        public static string GetAssetPath(string fileName)
        {
            return fileName.Substring(fileName.IndexOf("Assets"));
        }

        [Serializable]
        public class ElementsStorage
        {
            /// <summary>
            /// One saved element. GetElements matches Type against a type's short Name, and
            /// JsonData holds the content that ModiftyElement replaces.
            /// </summary>
            [Serializable]
            public class ElementData : Identifier
            {
                public string Type; 
                public string JsonData;
                public VSEVector2 Position;
                /// <summary>
                /// Empty for new elements; the Color overload stores the "#RRGGBBAA" form.
                /// </summary>
                public string Color;

                public bool CollapseParameter;
                public bool CollapseIOPoints;
                public bool InversionPoint;
                public bool InternalInversionState;

                public string InstanceName = string.Empty;
                public string Comment = string.Empty;

                /// <summary>
                /// Holds whatever string ModiftyElementGroup received; GroupsStorage never clears
                /// it.
                /// </summary>
                public string Group = string.Empty;
            }

            /// <summary>
            /// Insertion order is kept and Ids are not checked for uniqueness, so with duplicates
            /// every lookup returns the earliest record.
            /// </summary>
            public List<ElementData> Items = new List<ElementData>();

            /* Element */

            public ElementData AddElement(string type, Vector2 position, string jsonData)
            {
                // The returned record is the same object that goes into Items, so later edits to
                // it change the stored data. Color starts empty and all flags start false.
                ElementData data = new ElementData();

                data.Type     = type;
                data.JsonData = jsonData;
                data.Position = (VSEVector2)position;
                data.Color    = string.Empty;

                Items.Add(data);

                return data;
            }

            /// <summary>
            /// An empty jsonData deletes the element instead of storing it, e.g. ModiftyElement(id,
            /// "") removes it. Links that name the id stay in LinksStorage until
            /// RemoveLinksByElement is called. A null jsonData throws NullReferenceException at the
            /// Length check.
            /// </summary>
            public void ModiftyElement(string id, string jsonData)
            {
                ElementData data = GetElement(id);

                if (data == null) return;

                if (jsonData.Length == 0)
                {
                    Items.Remove(data);

                    return;
                }

                data.JsonData = jsonData;
            }

            public void ModiftyElementByDiagram(string id, Vector2 position)
            {
                ElementData data = GetElement(id);

                if (data == null) return;

                data.Position = (VSEVector2)position;
            }

            public void ModiftyElementByDiagram(string id, Color color)
            {
                ElementData data = GetElement(id);

                if (data == null) return;

                // ToHtmlStringRGBA gives eight hex digits, so opaque red is stored as "#FF0000FF".
                data.Color = ("#" + ColorUtility.ToHtmlStringRGBA(color));
            }

            /// <summary>
            /// true (the default) writes InstanceName, and false writes Comment.
            /// </summary>
            public void ModiftyElementByDiagram(string id, string str, bool isNameOrComment = true)
            {
                ElementData data = GetElement(id);

                if (data == null) return;

                if (isNameOrComment)
                {
                    data.InstanceName = str;
                }
                else
                {
                    data.Comment = str;
                }
            }

            /// <summary>
            /// isCollapseIO true sets CollapseIOPoints, and false sets CollapseParameter. Two bools
            /// after the id select this overload, while a single bool selects the inversion
            /// overload below.
            /// </summary>
            public void ModiftyElementByDiagram(string id, bool state, bool isCollapseIO)
            {
                ElementData data = GetElement(id);

                if (data == null) return;

                if (isCollapseIO)
                {
                    data.CollapseIOPoints = state;
                }
                else
                {
                    data.CollapseParameter = state;
                }
            }

            public void ModiftyElementByDiagram(string id, bool inversion)
            {
                ElementData data = GetElement(id);

                if (data == null) return;

                data.InversionPoint = inversion;
                // Set to true even when inversion is false, and nothing in this class sets it
                // back. Records never passed through this overload therefore keep false.
                data.InternalInversionState = true;
            }

            public void ModiftyElementGroup(string id, string group)
            {
                ElementData data = GetElement(id);

                if (data == null) return;

                data.Group = group;
            }

            /// <summary>
            /// List.Find scans linearly and returns null when nothing matches; every Modify method
            /// relies on that null to return early.
            /// </summary>
            public ElementData GetElement(string id)
            {
                return Items.Find(data => data.Id == id);
            }

            /// <summary>
            /// Compares against Type.Name, which has no namespace, so types that share a short name
            /// match the same records. FindAll returns a new list: changing that list leaves Items
            /// alone, but the records inside are shared.
            /// </summary>
            public IList<ElementData> GetElements(Type type)
            {
                string typeStr = type.Name;

                return Items.FindAll(data => data.Type == typeStr);
            }
        }

        [Serializable]
        public class LinksStorage
        {
            /// <summary>
            /// A link is either a variable link, named by variableName, or a point link from
            /// SourceElement's OutputPoint to TargetElement's InputPoint.
            /// </summary>
            [Serializable]
            public class LinkData : Identifier
            {
                public bool    IsVariable;

                /// <summary>
                /// Point links start with an empty Color, while variable links leave it null until
                /// ModifyLinkByDiagram(id, Color) sets it.
                /// </summary>
                public string  Color;
                public string  SourceElement    = string.Empty;
                public string  TargetElement    = string.Empty;
                public string  OutputPoint      = string.Empty;
                public string  InputPoint       = string.Empty;
                public string  variableName     = string.Empty;

                /// <summary>
                /// Starts at -1 and changes only through ModifyLinkByDiagram(id, int).
                /// </summary>
                public int     CallOrder        = -1;
            }

            public List<LinkData> Items = new List<LinkData>();

            /* link */

            public LinkData AddLink(string source, string target, string variableName)
            {
                // In the variable overload, OutputPoint and InputPoint keep their empty defaults.
                LinkData data = new LinkData();

                data.IsVariable     = true;
                data.SourceElement  = source;
                data.TargetElement  = target;
                data.variableName   = variableName;

                Items.Add(data);

                return data;
            }

            /// <summary>
            /// Four strings select this point overload, and three select the variable overload
            /// above.
            /// </summary>
            public LinkData AddLink(string source, string target, string output, string input)
            {
                LinkData data = new LinkData();

                data.IsVariable     = false;
                data.SourceElement  = source;
                data.TargetElement  = target;
                data.InputPoint     = input;
                data.OutputPoint    = output;
                data.Color          = string.Empty;

                Items.Add(data);

                return data;
            }

            /// <summary>
            /// An empty source or target deletes the link, and a null one throws at Length.
            /// Otherwise the record becomes a variable link, and any OutputPoint or InputPoint left
            /// over from a point link stays stored.
            /// </summary>
            public void ModifyLink(string id, string source, string target, string variableName)
            {
                LinkData data = GetLink(id);

                if (data == null) return;

                if (target.Length == 0 || source.Length == 0)
                {
                    Items.Remove(data);

                    return;
                }

                data.IsVariable     = true;
                data.SourceElement  = source;
                data.TargetElement  = target;
                data.variableName  = variableName;
            }

            /// <summary>
            /// Here deletion depends on the points, not the ends: an empty output or input removes
            /// the link, while an empty source or target is stored as given. A variableName left
            /// over from a variable link stays.
            /// </summary>
            public void ModifyLink(string id, string source, string target, string output, string input)
            {
                LinkData data = GetLink(id);

                if (data == null) return;

                if (output.Length == 0 || input.Length == 0)
                {
                    Items.Remove(data);

                    return;
                }

                data.IsVariable     = false;
                data.SourceElement  = source;
                data.TargetElement  = target;
                data.InputPoint     = input;
                data.OutputPoint    = output;
            }

            public void ModifyLinkByDiagram(string id, int callOrder)
            {
                LinkData data = GetLink(id);

                if (data == null) return;

                data.CallOrder  = callOrder;
            }

            public void ModifyLinkByDiagram(string id, Color color)
            {
                LinkData data = GetLink(id);

                if (data == null) return;

                data.Color = ("#" + ColorUtility.ToHtmlStringRGBA(color));
            }

            public void RemoveLinksByElement(string id)
            {
                // GetLinks(id) returns a separate list, so removing from Items inside this loop
                // does not disturb the enumeration. Both kinds of link go, whether the element is
                // the source or the target.
                foreach (LinkData data in GetLinks(id))
                {
                    Items.Remove(data);
                }
            }

            public LinkData GetLink(string id)
            {
                return Items.Find(data => data.Id == id);
            }

            /// <summary>
            /// Point links only; variable links are left out.
            /// </summary>
            public IList<LinkData> GetLinks()
            {
                return Items.FindAll(data => !data.IsVariable);
            }

            public IList<LinkData> GetLinks(string elementId)
            {
                return Items.FindAll(data => data.SourceElement == elementId ||
                                             data.TargetElement == elementId);
            }

            /// <summary>
            /// Variable links keep OutputPoint empty, so an empty outputPoint also returns the
            /// variable links leaving elementId.
            /// </summary>
            public IList<LinkData> GetLinks(string elementId, string outputPoint)
            {
                return Items.FindAll(data => data.SourceElement == elementId &&
                                             data.OutputPoint == outputPoint);
            }

            /// <summary>
            /// Only links where elementId is the source; incoming variable links are not returned.
            /// </summary>
            public IList<LinkData> GetVariableLinks(string elementId)
            {
                return Items.FindAll(data => data.SourceElement == elementId && data.IsVariable);
            }
        }

        [Serializable]
        public class GroupsStorage
        {
            /// <summary>
            /// State starts true and Color empty; the Color overload of ModifyGroup stores the
            /// "#RRGGBBAA" form.
            /// </summary>
            [Serializable]
            public class GroupData : Identifier
            {
                public string Name = string.Empty;
                public bool State = true;
                public string Color = string.Empty;
            }

            public List<GroupData> Items = new List<GroupData>();

            /* group */
            public GroupData AddGroup(string name)
            {
                // Names are not checked for uniqueness. The record is returned so the caller can
                // read its Id.
                GroupData data = new GroupData();

                data.Name = name;

                Items.Add(data);

                return data;
            }

            /// <summary>
            /// The argument type picks the field: a string renames, a bool sets State, a Color sets
            /// Color, and the id-only overload deletes.
            /// </summary>
            public void ModifyGroup(string id, string name)
            {
                GroupData data = GetGroup(id);

                if (data == null) return;

                data.Name = name;
            }

            public void ModifyGroup(string id, bool state)
            {
                GroupData data = GetGroup(id);

                if (data == null) return;

                data.State = state;
            }

            public void ModifyGroup(string id, Color color)
            {
                GroupData data = GetGroup(id);

                if (data == null) return;

                data.Color = ("#" + ColorUtility.ToHtmlStringRGBA(color));
            }

            /// <summary>
            /// Despite the shared name, this overload removes the group. ElementData.Group values
            /// that pointed at it are left as they are.
            /// </summary>
            public void ModifyGroup(string id)
            {
                GroupData data = GetGroup(id);

                if (data == null) return;

                Items.Remove(data);
            }

            public GroupData GetGroup(string id)
            {
                return Items.Find(data => data.Id == id);
            }
        }
    }

}
