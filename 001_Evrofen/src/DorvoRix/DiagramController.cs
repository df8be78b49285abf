/*
 * Builds runnable element graphs from stored diagrams and drives them with Unity's lifecycle
 * callbacks. Awake adds helper components and builds every scene diagram into one shared callback
 * table and disposable list. RunDiagramExternal later merges another diagram into those shared
 * tables, while RunDiagramInstance gives a diagram its own tables under a new id, so
 * StopDiagramInstance can tear it down alone. Each build creates elements from stored type names
 * and JSON, wires links in call order, and collects each element's lifecycle methods sorted by
 * execution order. The controller's own callbacks then run the per-instance lists first and the
 * shared lists after them.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Evrofen;
using Evrofen.DragDrop;
using UnityEngine;
using Debug = UnityEngine.Debug;

#endregion

namespace DorvoRix
{
    /// <summary>
    /// Holds the scene's diagrams, object links and messages as serialized fields, and owns every
    /// element built from those diagrams.
    /// </summary>
    public class DiagramController : MonoBehaviourSingleton<DiagramController>
    {
        #region private

        /// <summary>
        /// Every callback table is seeded with one empty list per name here, and
        /// SearchMonoBehaviourMethod registers only element methods whose names are in this list.
        /// </summary>
        private static readonly IList<string> monoMethods = new List<string>
                                                            {
                                                                "Start",
                                                                "Update",
                                                                "LateUpdate",
                                                                "FixedUpdate",
                                                                "OnGUI"
                                                            };
        
        /// <summary>
        /// Keyed by the id string returned from RunDiagramInstance; StopDiagramInstance removes one
        /// entry and OnDisable empties it.
        /// </summary>
        private IDictionary<string, InstanceDiagramData> _diagramInstances = new Dictionary
            <string, InstanceDiagramData>();
        
        /// <summary>
        /// Class used to store element instances and it's mono methods for the runtime diagram instance
        /// </summary>
        private class InstanceDiagramData
        {
            /// <summary>
            /// Element instances
            /// </summary>
            public IList<Element> ElementInstances = new List<Element>();
            /// <summary>
            /// Diagram's mono methods
            /// </summary>
            public IDictionary<string, List<MonoMethodData>> MonoBehaviourMethods =
                new Dictionary<string, List<MonoMethodData>>();
            /// <summary>
            /// Disposable instances
            /// </summary>
            public IList<IDisposable> DisposableInstances = new List<IDisposable>();

            /// <summary>
            /// Seeding every name up front lets SearchMonoBehaviourMethod index the table by method
            /// name without a missing-key error.
            /// </summary>
            public InstanceDiagramData()
            {
                foreach (var method in monoMethods)
                {
                    MonoBehaviourMethods.Add(method, new List<MonoMethodData>());
                }
            }
        }
        
        /// <summary>
        /// Shared callback table for diagrams built in Awake and by RunDiagramExternal; its names
        /// are added in Awake, so building into it before then finds no list to add to.
        /// </summary>
        private IDictionary<string, List<MonoMethodData>> _monoBehaviourMethods = new Dictionary
            <string, List<MonoMethodData>>();

        /// <summary>
        /// Disposable elements of the shared diagrams; these are disposed only in OnDisable.
        /// </summary>
        private IList<IDisposable> _disposableInstances = new List<IDisposable>();

        #endregion
        #region public

        /// <summary>
        /// Diagrams on scene
        /// </summary>
        [HideInInspector]
        public List<SceneDiagramData> SceneDiagrams = new List<SceneDiagramData>();
        
        /// <summary>
        /// Last diagram opened in the VS editor
        /// </summary>
        [HideInInspector]
        public int LastOpenedDiagram = -1;

        /// <summary>
        /// Messages list for diagram construction UI representation
        /// </summary>
        [HideInInspector] 
        public List<DiagramMessage> DiagramMessages;

        /// <summary>
        /// Link data for BehaviourLink elements 
        /// </summary>
        [HideInInspector]
        public List<ObjectLinkData> ObjectLinks = new List<ObjectLinkData>();

        /// <summary>
        /// Runs diagram instance
        /// </summary>
        /// <param name="data">Data that will be returned if the diagram contains an element InstanceDiagram</param>
        /// <returns>Instance id</returns>
        public string RunDiagramInstance(DiagramStorage diagramStorage, object data)
        {
            // This new id becomes the key in _diagramInstances and is what the caller later passes
            // to StopDiagramInstance.
            var instanceId = Guid.NewGuid().ToString();
            var instanceData = new InstanceDiagramData();
            var instances = new Dictionary<string, Element>();

            _diagramInstances.Add(instanceId, instanceData);
 
            foreach (var elementData in diagramStorage.Elements.Items)
            {
                // Elements go into this instance's own disposable list and callback table rather
                // than the shared ones, so stopping the instance touches nothing else.
                CreateElement(elementData, instances, instanceData.DisposableInstances,
                    instanceData.MonoBehaviourMethods);
            }

            // Sorts the stored list in place; each link appends to an output point's linked list,
            // so this decides the order of those additions.
            diagramStorage.Links.Items.Sort(SortingLinks);

            foreach (var linkData in diagramStorage.Links.Items)
            {
                CreateLink(linkData, instances);
            }

            foreach (var methods in instanceData.MonoBehaviourMethods.Values)
            {
                // Ascending Order; methods without an ExecuteOrder attribute carry int.MaxValue
                // and end up last.
                methods.Sort(SortingMonoMethods);
            }

            ((List<Element>)instanceData.ElementInstances).AddRange(instances.Values);

            // Runs after all links are wired, so elements connected to the InstanceDiagram outputs
            // receive the id and data; Start has not run yet at this point.
            foreach (var element in instances.Values)
            {
                var type = element.GetType();

                if (type.FullName.Equals("Evrofen.Elements.InstanceDiagram", StringComparison.Ordinal))
                {
                    ((OUTPUT_POINT<string>)type.GetField("InstanceId").GetValue(element)).Execute(instanceId);
                    ((OUTPUT_POINT<object>)type.GetField("Data").GetValue(element)).Execute(data);

                    // Only the first element of that type gets the values.
                    break;
                }
            }

            // Start runs right away and its list is then removed; the controller's own Start skips
            // an instance without that list, so this instance never gets Start again.
            if (instanceData.MonoBehaviourMethods.ContainsKey("Start"))
            {
                CallMonoBehaviourMethod("Start", instanceData.MonoBehaviourMethods, true);
            }

            return instanceId;
        }

        /// <summary>
        /// Stop and unregister diagram instance
        /// </summary>
        public void StopDiagramInstance(string instanceId)
        {
            // An unknown or already stopped id is ignored.
            if (_diagramInstances.ContainsKey(instanceId))
            {
                var instanceData = _diagramInstances[instanceId];

                // Disposal comes before Destroy, while the elements still exist.
                foreach (var disposable in instanceData.DisposableInstances)
                {
                    disposable.Dispose();
                }

                foreach (var instance in instanceData.ElementInstances)
                {
                    Destroy(instance);
                }

                instanceData.ElementInstances.Clear();
                instanceData.DisposableInstances.Clear();
                instanceData.MonoBehaviourMethods.Clear();

                // Once removed, the controller's callbacks no longer visit this instance.
                _diagramInstances.Remove(instanceId);
            }
        }
        
        /// <summary>
        /// Returns diagram names
        /// </summary>
        public string[] DiagramVisualNames
        {
            // Names keep the order of SceneDiagrams, so index i matches SceneDiagrams[i].
            get
            {
                List<string> names = new List<string>();

                foreach (var diagram in SceneDiagrams)
                {
                    names.Add( diagram.Name );
                }

                return names.ToArray();
            }
        }

        protected override void Awake()
        {
            // Times the whole initialization, including building every scene diagram, for the log
            // line below.
            var sw = Stopwatch.StartNew();

            base.Awake();

            gameObject.AddComponent<GlobalEvent>();
            gameObject.AddComponent<PoolObjectManager>();
            gameObject.AddComponent<SoundEngine>();
            gameObject.AddComponent<DragDropHelper>();

            // Must come before the diagrams are built, because CreateElement adds to these lists
            // by method name.
            foreach (var method in monoMethods)
            {
                _monoBehaviourMethods.Add(method, new List<MonoMethodData>());
            }

            foreach (var diagram in SceneDiagrams)
            {
                // Built diagrams go into the shared tables; their Start methods wait for the
                // controller's own Start.
                RunDiagramInternal(DiagramStorage.LoadDiagram(diagram.BinaryData));
            }

            Debug.LogFormat("[Evrofen VS]: initialization time = {0} ms", sw.ElapsedMilliseconds + "");
            sw.Stop();
        }

        /// <summary>
        /// Passing true removes the Start list after it runs, from every instance table that still
        /// has one and from the shared table, so these Start methods run only once.
        /// </summary>
        private void Start()
        {
            CallMonoBehaviourMethod("Start", true);
        }

        /// <summary>
        /// Like the other callbacks below, this runs every instance's list before the shared one.
        /// </summary>
        private void Update()
        {
            CallMonoBehaviourMethod("Update");
        }

        private void LateUpdate()
        {
            CallMonoBehaviourMethod("LateUpdate");
        }

        private void FixedUpdate()
        {
            CallMonoBehaviourMethod("FixedUpdate");
        }

        private void OnGUI()
        {
            CallMonoBehaviourMethod("OnGUI");
        }
        
        /// <summary>
        /// Disposes but does not destroy elements and empties every table; the shared table keeps
        /// its callback names, so a later Update finds empty lists.
        /// </summary>
        private void OnDisable()
        {
            foreach (var disposable in _disposableInstances)
            {
                disposable.Dispose();
            }

            _disposableInstances.Clear();
            foreach (var methods in _monoBehaviourMethods.Values)
            {
                methods.Clear();
            }

            foreach (var instance in _diagramInstances.Values)
            {
                foreach (var disposable in instance.DisposableInstances)
                {
                    disposable.Dispose();
                }

                instance.DisposableInstances.Clear();
                instance.ElementInstances.Clear();
                instance.MonoBehaviourMethods.Clear();
            }

            _diagramInstances.Clear();
        }

        /// <summary>
        /// Run diagram by runtime call
        /// </summary>
        public void RunDiagramExternal(DiagramStorage diagramStorage)
        {
            // Builds into local tables first, so Start can run for just this diagram's elements
            // before they join the shared ones.
            var instances = new Dictionary<string, Element>();
            var monoMethods = new Dictionary<string, List<MonoMethodData>>();

            foreach (var monoMethod in DiagramController.monoMethods)
            {
                monoMethods.Add(monoMethod, new List<MonoMethodData>());
            }

            foreach (var elementData in diagramStorage.Elements.Items)
            {
                // Disposables still go straight to the shared list, since only callbacks need
                // separating here.
                CreateElement(elementData, instances, _disposableInstances, monoMethods);
            }

            diagramStorage.Links.Items.Sort(SortingLinks);

            foreach (var linkData in diagramStorage.Links.Items)
            {
                CreateLink(linkData, instances);
            }

            foreach (var methods in monoMethods.Values)
            {
                methods.Sort(SortingMonoMethods);
            }

            // The once call removes "Start" from the local table, so the merge below moves only
            // the four per-frame lists.
            if (monoMethods.ContainsKey("Start"))
            {
                CallMonoBehaviourMethod("Start", monoMethods, true);
            }

            foreach (var key in monoMethods.Keys)
            {
                // Every merged name exists in the shared table because Awake seeded all five.
                _monoBehaviourMethods[key].AddRange(monoMethods[key]);
            }

            // Re-sorting the whole shared list interleaves the new callbacks with existing ones by
            // Order rather than leaving them at the end.
            foreach (var methods in _monoBehaviourMethods.Values)
            {
                methods.Sort(SortingMonoMethods);
            }
        }

        /// <summary>
        /// Used only from Awake; unlike RunDiagramExternal it calls no Start itself.
        /// </summary>
        private void RunDiagramInternal(DiagramStorage diagramStorage)
        {
            var instances = new Dictionary<string, Element>();

            foreach (var elementData in diagramStorage.Elements.Items)
            {
                CreateElement(elementData, instances);
            }

            diagramStorage.Links.Items.Sort(SortingLinks);

            foreach (var linkData in diagramStorage.Links.Items)
            {
                CreateLink(linkData, instances);
            }

            // Sorting after each diagram keeps the shared lists ordered as diagrams accumulate.
            foreach (var methods in _monoBehaviourMethods.Values)
            {
                methods.Sort(SortingMonoMethods);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: fields come from JSON, then the name is set, then Initialize
        /// and Constructor run, and only then is the element registered for links, disposal and
        /// callbacks.
        /// </summary>
        private void CreateElement(DiagramStorage.ElementsStorage.ElementData elementData,
            IDictionary<string, Element> instances, IList<IDisposable> disposableInstance,
            IDictionary<string, List<MonoMethodData>> monoMethods)
        {
            // Element types are looked up by name in the Evrofen assembly; an unknown name gives
            // null and creation fails.
            var element = (Element)ScriptableObject.CreateInstance(AssemblyHelper.EvrofenAssembly.GetType(elementData.Type));

            // Overwrites the new instance's serialized fields with the stored values.
            JsonUtility.FromJsonOverwrite(elementData.JsonData, element);

            element.name = elementData.InstanceName;

            // Initialize receives this controller before Constructor runs.
            element.Initialize(this);
            element.Constructor();

            // CreateLink resolves link ends through this id; a repeated id makes Dictionary.Add
            // throw an ArgumentException.
            instances.Add(elementData.Id, element);

            if (element is IDisposable)
            {
                disposableInstance.Add((IDisposable)element);
            }

            SearchMonoBehaviourMethod(element, monoMethods);
        }

        /// <summary>
        /// Shorthand that builds into the shared disposable list and callback table.
        /// </summary>
        private void CreateElement(DiagramStorage.ElementsStorage.ElementData elementData,
            IDictionary<string, Element> instances)
        {
            CreateElement(elementData, instances, _disposableInstances, _monoBehaviourMethods);
        }

        /// <summary>
        /// Create runtime link between elements
        /// </summary>
        private void CreateLink(DiagramStorage.LinksStorage.LinkData linkData, Dictionary<string, Element> instances)
        {

            // A link naming an element that was not built throws a KeyNotFoundException here.
            var sourceElement = instances[linkData.SourceElement];
            var targetElement = instances[linkData.TargetElement];
            
            // A variable link wires no points: it sets the source field value's non-public
            // _variableProperty property to the target element.
            if (linkData.IsVariable)
            {
                var field = sourceElement.GetType().GetField(linkData.variableName);
                var variable = field.GetValue(sourceElement);
                var setter = field.FieldType.GetProperty("_variableProperty", BindingFlags.Instance | BindingFlags.NonPublic);
                setter.SetValue(variable, targetElement, null);
                
                return;
            }

            object inputPointHandler;
            object outputPoint;
            MethodInfo method;
            object linkedInputPoints;
            // Elements implementing these interfaces supply their points from a name-keyed
            // dictionary; for other elements, the point name is read as a public field name.
            var outputPointParse = sourceElement as IOutputPointParse;
            var inputPointParse = targetElement as IInputPointParse;

            #region getting output point

            if (outputPointParse != null)
            {
                var outputPoints = outputPointParse.GetOutputPoints();

                if (outputPoints.ContainsKey(linkData.OutputPoint))
                {
                    outputPoint = outputPoints[linkData.OutputPoint];

                    // Each output point keeps its links in a non-public _linkedInputPoints
                    // collection; its Add method is looked up here and invoked at the end.
                    var fieldInfo = outputPoint.GetType().GetField("_linkedInputPoints", BindingFlags.NonPublic | BindingFlags.Instance);

                    linkedInputPoints = fieldInfo.GetValue(outputPoint);
                    method = fieldInfo.FieldType.GetMethod("Add");
                }
                else
                {
                    Debug.LogErrorFormat( "[Evrofen VS]: error parsing output point [{0}]", linkData.OutputPoint );
                    return;
                }
            }
            else
            {
                var outputPointInfo = sourceElement.GetType().GetField(linkData.OutputPoint);
                outputPoint = outputPointInfo.GetValue(sourceElement);

                if (outputPoint != null)
                {
                    var fieldInfo = outputPointInfo.FieldType.GetField("_linkedInputPoints", BindingFlags.NonPublic | BindingFlags.Instance);

                    linkedInputPoints = fieldInfo.GetValue(outputPoint);
                    method = fieldInfo.FieldType.GetMethod("Add");
                }
                else
                {
                    Debug.LogErrorFormat( "[Evrofen VS]: error create link, output point is null. Element [{0}], Point [{1}]",
                        targetElement.name, linkData.OutputPoint );
                    return;
                }
            }

            #endregion

            #region getting input point

            // The same two ways of finding a point apply to the input side.
            if (inputPointParse != null)
            {
                var inputPoints = inputPointParse.GetInputPoints();

                if (inputPoints.ContainsKey(linkData.InputPoint))
                {
                    var inputPoint = inputPoints[linkData.InputPoint];
                    // The value linked to the output point is the input point's public Handler
                    // field.
                    inputPointHandler = inputPoint.GetType().GetField("Handler").GetValue(inputPoint);
                }
                else
                {
                    Debug.LogErrorFormat(  "[Evrofen VS]: error parsing input point [{0}]", linkData.InputPoint );
                    return;
                }
            }
            else
            {
                var inputPointInfo = targetElement.GetType().GetField(linkData.InputPoint);
                var inputPoint = inputPointInfo.GetValue(targetElement);

                if (inputPoint != null)
                {
                    var fieldInfo = inputPointInfo.FieldType.GetField("Handler").GetValue(inputPoint);
                    inputPointHandler = fieldInfo;
                }
                else
                {
                    Debug.LogErrorFormat(  "[Evrofen VS]: error create link, input point is null. Element [{0}], Point [{1}]",
                        sourceElement.name, linkData.InputPoint );
                    return;
                }
            }

            #endregion

            // A point that exists but has no handler is logged and the link is skipped.
            if (inputPointHandler == null)
            {
                Debug.LogErrorFormat(  "[Evrofen VS]: error create link, input point handler is null.  Element [{0}], Point [{1}], ",
                    sourceElement.name, linkData.InputPoint );
                return;
            }

            // The handler may be wrapped to match the output point's type before it is added.
            var newInputPoint = GetParsedHandler(inputPointHandler, outputPoint);

            // Appends the handler to the output point's linked collection.
            method.Invoke(linkedInputPoints, new[] { newInputPoint });
        }


        /// <summary>
        /// Convert handler to concrete generic or not generic for parse by using output point
        /// </summary>
        private object GetParsedHandler(object handlerValue, object outputPoint)
        {
            // Four cases: an object-typed generic handler on a generic output is wrapped by
            // ParsingActionObject; any other generic handler passes unchanged; a non-generic
            // handler on a generic output is wrapped by ParsingActionEmpty; otherwise the handler
            // passes unchanged.
            var inputHandlerType = handlerValue.GetType();
            var outputPointType = outputPoint.GetType();

            if (inputHandlerType.IsGenericType)
            {
                // Only the first generic argument is checked, so a handler typed on object, linked
                // to a generic output point, is the case that gets wrapped.
                if ( inputHandlerType.GetGenericArguments()[0] == typeof(object)
                     && outputPointType.IsGenericType)
                {
                    return outputPointType.GetMethod("ParsingActionObject", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(outputPoint, new[] { handlerValue });
                }

                return handlerValue;
            }

            if (outputPointType.IsGenericType)
            {
                return outputPointType.GetMethod("ParsingActionEmpty", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(outputPoint, new[] { handlerValue });
            }

            return handlerValue;
        }

        #region mono methods

        /// <summary>
        /// Binds one lifecycle method of one element to a parameterless delegate, along with its
        /// sort key.
        /// </summary>
        private class MonoMethodData
        {
            /// <summary>
            /// Taken from ExecuteOrderAttribute, or int.MaxValue when the method has none.
            /// </summary>
            public int Order { get; private set; }

            private Action _monoMethodWrapper;

            public MonoMethodData(MethodInfo method, object target, int order)
            {
                // Binds by name to the target instance, so the method must take no parameters and
                // return void to match Action.
                _monoMethodWrapper =
                    (Action)
                        Delegate.CreateDelegate(typeof(Action), target, method.Name);

                Order = order;
            }

            public void Call()
            {
                _monoMethodWrapper();
            }
        }

        private void SearchMonoBehaviourMethod(Element element,
            IDictionary<string, List<MonoMethodData>> monoBehaviourMethods)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            // The search covers public and non-public, instance and static methods of the
            // element's type.
            foreach (var method in element.GetType().GetMethods(flags))
            {
                if (monoMethods.Contains(method.Name))
                {
                    var attr = method.GetCustomAttributes(typeof(ExecuteOrderAttribute), true);
                    // Uses the first ExecuteOrderAttribute found, inherited ones included; with
                    // none, the method sorts after every ordered one.
                    var order = attr.Length == 0 ? int.MaxValue : ((ExecuteOrderAttribute)attr[0]).Order;
                    monoBehaviourMethods[method.Name].Add(new MonoMethodData(method, element, order));
                }
            }
        }

        /// <summary>
        /// Visits every running instance, then the shared table; once is passed through to each.
        /// </summary>
        private void CallMonoBehaviourMethod(string methodName, bool once = false)
        {
            // Walks a copy, so a callback may run or stop an instance meanwhile; a new instance
            // gets its callbacks from the next call on.
            foreach (var instance in new List<InstanceDiagramData>(_diagramInstances.Values))
            {
                // An instance whose Start list was already removed is skipped for Start.
                if (instance.MonoBehaviourMethods.ContainsKey(methodName))
                {
                    CallMonoBehaviourMethod(methodName, instance.MonoBehaviourMethods, once);
                }
            }

            CallMonoBehaviourMethod(methodName, _monoBehaviourMethods, once);
        }

        private void CallMonoBehaviourMethod(string methodName, IDictionary<string, List<MonoMethodData>> monoBehaviourMethods, bool once = false)
        {
            // The table must still contain methodName, since the indexer throws on a missing key.
            var list = monoBehaviourMethods[methodName];

            // Re-reading Count on each step avoids the exception a foreach enumerator raises if a
            // callback changes this list.
            for (var i = 0; i < list.Count; i++)
            {
                list[i].Call();
            }

            if (once)
            {
                // Removes the whole list under that name, so later calls for it find nothing.
                monoBehaviourMethods.Remove(methodName);
            }
        }

        /// <summary>
        /// Ascending Order; List.Sort is not stable, so methods with equal Order may run in any
        /// order.
        /// </summary>
        private int SortingMonoMethods(MonoMethodData one, MonoMethodData two)
        {
            return one.Order.CompareTo(two.Order);
        }

        private int SortingLinks(DiagramStorage.LinksStorage.LinkData one, DiagramStorage.LinksStorage.LinkData two)
        {
            // A negative CallOrder sorts last: call orders -1, 2, 0 become keys MaxValue, 2, 0,
            // giving the order 0, 2, -1.
            var first = one.CallOrder < 0 ? int.MaxValue : one.CallOrder;
            var second = two.CallOrder < 0 ? int.MaxValue : two.CallOrder;
            
            return first.CompareTo(second);
        }
        
        #endregion

        /// <summary>
        /// Returns UnityEngine.Object by id
        /// </summary>
        public UnityEngine.Object GetObject(string id)
        {
            // Exact ordinal match on Id; the first match wins, and null is returned when there is
            // none.
            var objectLink = ObjectLinks.Find(link => string.Compare(link.Id, id, StringComparison.Ordinal) == 0);

            if (objectLink != null)
            {
                return objectLink.Obj;
            }

            return null;
        }

        /// <summary>
        /// Class used to store diagrams on scene
        /// </summary>
        [Serializable]
        public class SceneDiagramData
        {
            public string Name;

            /// <summary>
            /// Private serialized fields keep the id and asset saved by Unity while the getters
            /// below keep them read-only.
            /// </summary>
            [SerializeField] private string _id;
            [SerializeField] private TextAsset _data;

            /// <summary>
            /// Awake passes this asset to DiagramStorage.LoadDiagram to rebuild the diagram.
            /// </summary>
            public TextAsset BinaryData
            {
                get { return _data; }
            }

            public string Id
            {
                get { return _id; }
            }

            /// <summary>
            /// Diagrams on scene
            /// </summary>
            public SceneDiagramData(string id, string name, TextAsset binaryData)
            {
                _id = id;
                _data = binaryData;
                Name = name;
            }
        }

        /// <summary>
        /// Class used to store link data between behaviour instance and editor object referense
        /// </summary>
        [Serializable]
        public class ObjectLinkData
        {
            public UnityEngine.Object Obj;

            /// <summary>
            /// The linked Unity object that GetObject returns for a matching Id.
            /// </summary>
            public string Id = string.Empty;
            /// <summary>
            /// Serialized alongside the link; this class itself never reads it.
            /// </summary>
            public List<string> ReferenceHolders = new List<string>();
         }

        /// <summary>
        /// Class used in Diagram construction UI representation
        /// </summary>
        [Serializable]
        public class DiagramMessage
        {
            public int Id;
            public string Name;
            
            /// <summary>
            /// Sets both fields; a message has no other state.
            /// </summary>
            public DiagramMessage(int id, string name)
            {
                Id = id;
                Name = name;
            }
        }

        #endregion
    }
}
