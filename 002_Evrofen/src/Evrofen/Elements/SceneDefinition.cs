/*
 * Serializable holder for a scene identifier. Name returns it, and GetInfo pairs it with the label
 * "Scene".
 */
namespace Evrofen.Elements
{
	using System;
	using UnityEngine;
	using System.Collections.Generic;

	[Serializable]
	public class SceneDefinition : IWrapperData
	{
		[SerializeField]
		private string _sceneId;

		public string Name { get { return _sceneId; } }

		public KeyValuePair<string, string> GetInfo()
		{
			return new KeyValuePair<string, string>("Scene", _sceneId);
		}
	}
}
