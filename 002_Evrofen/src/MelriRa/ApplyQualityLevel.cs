/*
 * Applies the saved quality setting on construction: it sets Unity's quality level from that
 * setting and, for Medium only, turns off shadow receiving on the listed objects.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Apply Quality Level", Path = "_MelriRa/Common", Tooltip = "apply quality level")]
	public class ApplyQualityLevel: Element
	{
		public VSObject[] ShadowReceivers;

		public ApplyQualityLevel()
		{
		}

		public override void Constructor()
		{
			switch (Singleton<GameApp>.Instance.GameSetting.Quality)
			{
			case GameApp.QualityLevelEnum.High:
				break;
			case GameApp.QualityLevelEnum.Medium:
				DisableReceivers();
				break;
			case GameApp.QualityLevelEnum.Low:
				break;
			}
			// The enum's integer value is used directly as the index into Unity's quality levels
			// list, so the enum order must match that list.
			QualitySettings.SetQualityLevel((int)Singleton<GameApp>.Instance.GameSetting.Quality);
		}

		private void DisableReceivers()
		{
			foreach (VSObject obj in ShadowReceivers)
			{
				Renderer[] renderers = obj.Get<GameObject>().GetComponentsInChildren<Renderer>();
				foreach (Renderer renderer in renderers)
				{
					renderer.receiveShadows = false;
				}
			}
		}
	}
}
