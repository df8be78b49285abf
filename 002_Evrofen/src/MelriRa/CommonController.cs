/*
 * Defines two bus messages and handles both. GetBuildersSet passes the ObjectBuilderSet held by
 * BuilerdsSet to the caller's callback. StartLevel raises a ShowLoadingScreen command; its
 * callback stores the level's free flag, name and preview in GameInternal and then starts a task
 * that loads the scene asynchronously. LoadSceneAndWait keeps scene activation off until Unity
 * reports 0.9 progress, then allows it and waits for the load to finish. Constructor subscribes to
 * the global event bus and Dispose unsubscribes.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

using Evrofen;

using static MelriRa.TaskManager;
using VSCorePackage = DorvoRix;



namespace MelriRa
{
    [ElementDefinition(Name = "Common Controller", Path = "_MelriRa/Build with Leo/Common", Tooltip = "common game controller")]
    public class CommonController : VSCore.Element, IDisposable
	{
        #region Message interfaces

        public abstract class MessageInterface
        {
            protected MessageInterface()
            {
            }

            /// <summary>
            /// A request message: the handler answers by invoking Result with the builder set
            /// instead of returning a value.
            /// </summary>
            public sealed class GetBuildersSet : VSCorePackage.GlobalEvent.BaseEvent<GetBuildersSet>
            {
                #region Properties

                public GetBuildersSet(Action<ObjectBuilderSet> result)
                {
                    Result = result;
                }

                public Action<ObjectBuilderSet> Result { get; private set; }

                #endregion
            }

            public sealed class StartLevel : VSCorePackage.GlobalEvent.BaseEvent<StartLevel>
            {
                #region Properties

                /// <summary>
                /// The third argument is stored as IsFree and defaults to false when left out.
                /// </summary>
                public StartLevel(string levelName, Sprite preview, bool saveToLevelStates = false)
                {
                    LevelName = levelName;
                    Preview = preview;
                    IsFree = saveToLevelStates;
                }

                public string LevelName { get; private set; }

                public Sprite Preview { get; private set; }

                public bool IsFree { get; private set; }

                #endregion
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Wraps the object whose ObjectBuilderSet component is handed out to GetBuildersSet
        /// requesters.
        /// </summary>
        [ViewInDiagram] public VSObject BuilerdsSet;

        #endregion

        #region Base realization

		public override void Constructor()
		{
            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Subscribe(this);
		}

        [VSCore.GlobalEvent.HandlerEvent]
        private void OnGetBuildersSet(MessageInterface.GetBuildersSet ev)
        {
            // Result is invoked directly, so a message built with a null callback throws here.
            ev.Result(BuilerdsSet.Get<ObjectBuilderSet>());
        }

        [VSCore.GlobalEvent.HandlerEvent]
        private void OnStartLevel(MessageInterface.StartLevel ev)
        {
			// Nothing is loaded at this point; the level data is written and the load is started
			// only when the loading screen runs this callback. The second ShowLoadingScreen
			// argument is passed as null.
			var command = new GameApp.MessageInterface.GUI.ShowLoadingScreen(() =>
			{
				Singleton<GameApp>.Instance.GameInternal.LastLevelIsFree = ev.IsFree;
			    Singleton<GameApp>.Instance.GameInternal.CurrentLevelName = ev.LevelName;
                Singleton<GameApp>.Instance.GameInternal.CurrentLevelPreview = ev.Preview;
				// Runs the coroutine as a task with default priority, after the three GameInternal
				// fields have been set.
				Task.Create(LoadSceneAndWait(ev.LevelName), TaskPriorityEnum.Default).Start();
			}, null);
            VSCorePackage.GlobalEvent.BaseEvent<GameApp.MessageInterface.GUI.ShowLoadingScreen>.Call(command);
        }

        #endregion

        #region Service methods

        IEnumerator LoadSceneAndWait(string sceneName)
        {
            AsyncOperation loadLevelAsync = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
            // With activation off, Unity stops progress at 0.9 and isDone stays false, so the loop
            // below must switch activation on or it never ends.
            loadLevelAsync.allowSceneActivation = false;

            while (!loadLevelAsync.isDone)
            {
                // Once the load reaches 0.9, activation is allowed; the scene then activates on a
                // later frame, isDone becomes true and the coroutine ends.
                if (loadLevelAsync.progress >= 0.9f)
                {
                    loadLevelAsync.allowSceneActivation = true;
                }
                // Yields one frame on each check so loading does not block the main thread.
                yield return null;
            }
        }

        #endregion

        #region Base realization

        public void Dispose()
        {
            // Stops delivery of GetBuildersSet and StartLevel to this element.
            MonoBehaviourSingleton<VSCorePackage.GlobalEvent>.Instance.Unsubscribe(this);
        }

        #endregion
	}
}
