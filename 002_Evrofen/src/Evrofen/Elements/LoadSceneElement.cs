/*
 * Loads the scene named by Scene in one of three ways, and exposes only the connectors that suit
 * LoadType. Load calls the blocking loader. LoadAsync and LoadAdditive start a coroutine that
 * stores the asynchronous operation in _sceneLoader. Update polls that operation every frame to
 * report progress and then fires Complete once. A Simple load gets no outputs because nothing
 * tracks it.
 */
namespace Evrofen.Elements
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using DorvoRix;

	[ElementDefinition(Name = "LoadScene", Path = "Unity Subsystem/Scene", Tooltip = "Load the selected scene", Color = "#00FF86FF")]
	public class LoadSceneElement : Element, IInputPointParse, IOutputPointParse
	{
		public INPUT_POINT Load = new INPUT_POINT();
		public INPUT_POINT LoadAsync = new INPUT_POINT();
		public INPUT_POINT LoadAdditive = new INPUT_POINT();

		public OUTPUT_POINT<float> Progress = new OUTPUT_POINT<float>();
		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		[ViewInDiagram]
		public SceneLoadTypeEnum LoadType;

		[ViewInDiagram]
		public SceneDefinition Scene;

		/// <summary>
		/// Non-null only while an asynchronous load is pending. Clearing it on completion makes
		/// Complete fire exactly once per load.
		/// </summary>
		private AsyncOperation _sceneLoader;

		public override void Constructor()
		{
			Load.Handler = LoadHandler;
			LoadAsync.Handler = LoadAsyncHandler;
			LoadAdditive.Handler = LoadAdditiveHandler;
		}

		private void Update()
		{
			if (_sceneLoader != null)
			{
				// Progress is sent every frame, including the frame the load finishes, before
				// Complete.
				Progress.Execute(_sceneLoader.progress);
				if (_sceneLoader.isDone)
				{
					_sceneLoader = null;
					Complete.Execute();
				}
			}
		}

		private void LoadHandler()
		{
			SceneManager.LoadScene(Scene.Name);
		}

		private void LoadAsyncHandler()
		{
			CoroutineHost.StartCoroutine(LoadScene(LoadSceneMode.Single));
		}

		private void LoadAdditiveHandler()
		{
			CoroutineHost.StartCoroutine(LoadScene(LoadSceneMode.Additive));
		}

		private IEnumerator LoadScene(LoadSceneMode mode)
		{
			// A second async request before the first finishes replaces this reference, so Update
			// then tracks only the newer load.
			_sceneLoader = SceneManager.LoadSceneAsync(Scene.Name, mode);
			yield return _sceneLoader;
		}

		public Dictionary<string, object> GetInputPoints()
		{
			var inputPoints = new Dictionary<string, object>();
			switch (LoadType)
			{
				case SceneLoadTypeEnum.Simple:
					inputPoints.Add("Load", Load);
					break;
				case SceneLoadTypeEnum.Async:
					inputPoints.Add("LoadAsync", LoadAsync);
					break;
				case SceneLoadTypeEnum.Additive:
					inputPoints.Add("LoadAdditive", LoadAdditive);
					break;
			}
			return inputPoints;
		}

		public Dictionary<string, object> GetOutputPoints()
		{
			var outputPoints = new Dictionary<string, object>();
			if (LoadType != SceneLoadTypeEnum.Simple)
			{
				outputPoints.Add("Progress", Progress);
				outputPoints.Add("Complete", Complete);
			}
			return outputPoints;
		}
	}
}
