/*
 * Initializes the ExternalResourceManager singleton when Prepare fires, using the
 * ExternalResourcesInfo held by Resources, and requests every resource marked LoadOnStart as one
 * pack. Each completion the manager reports is rebroadcast as a ResourcesLoaded global event.
 * Dispose clears the manager.
 */
using System.Collections.Generic;
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "External Resources", Path = "_MelriRa/Common/External Resources", Tooltip = "external resources manager")]
	public class ExternalResources: Element, System.IDisposable
	{
		public INPUT_POINT Prepare = new INPUT_POINT();
		public VSObject Resources;

		public ExternalResources()
		{
		}

		public override void Constructor()
		{
			Prepare.Handler = PrepareHandler;
		}

		private void PrepareHandler()
		{
			ExternalResourcesInfo resourcesInfo = Resources.Get<ExternalResourcesInfo>();
			if (resourcesInfo != null)
			{
				Singleton<ExternalResourceManager>.Instance.Initialization(resourcesInfo);
				List<string> autoloadIDs = new List<string>();
				foreach (ExternalResourcesInfo.ExternalResourceInfo resourceInfo in resourcesInfo.Resources)
				{
					if (resourceInfo.LoadOnStart)
					{
						autoloadIDs.Add(resourceInfo.Id);
					}
				}
				// No pack is requested when no resource is flagged for autoload, so no
				// ResourcesLoaded events follow.
				if (autoloadIDs.Count > 0)
				{
					Singleton<ExternalResourceManager>.Instance.GetPack(autoloadIDs, (id, result, cached) => GlobalEvent.BaseEvent<ExternalResourceManager.ResourcesLoaded>.Call(new ExternalResourceManager.ResourcesLoaded(id, result, cached)));
				}
			}
			else
			{
				// When the info is missing, the manager is still initialized through its
				// parameterless form and only a warning is logged; nothing is autoloaded.
				Singleton<ExternalResourceManager>.Instance.Initialization();
				Debug.LogWarning("[ExternalResources]: external resources info not found");
			}
		}

		public void Dispose()
		{
			Singleton<ExternalResourceManager>.Instance.Clear();
		}
	}
}
