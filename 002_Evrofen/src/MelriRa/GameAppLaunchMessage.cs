/*
 * Sends the app Launch message once the first language change has arrived. A Send that comes
 * earlier is remembered and replayed from OnLanguageChanged, which then unsubscribes, so later
 * language switches trigger nothing.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;
using Evrofen.Localization;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Game App Launch Message", Path = "_MelriRa/Common/GameApp Messages", Tooltip = "send app launch message")]
	public class GameAppLaunchMessage: Element
	{
		public INPUT_POINT Send = new INPUT_POINT();
		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		private bool _languageSet;
		/// <summary>
		/// Set when Send arrives before the language is set; several early Sends still cause only
		/// one launch.
		/// </summary>
		private bool _defferedLaunch;

		public GameAppLaunchMessage()
		{
		}

		public override void Constructor()
		{
			Send.Handler = () =>
			{
				if (_languageSet)
				{
					Launch();
				}
				else
				{
					_defferedLaunch = true;
				}
			};
			MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe<GameLocalization.LanguageChanged>(OnLanguageChanged);
		}

		private void OnLanguageChanged(GameLocalization.LanguageChanged ev)
		{
			MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe<GameLocalization.LanguageChanged>(OnLanguageChanged);
			_languageSet = true;
			if (_defferedLaunch)
			{
				Launch();
			}
		}

		private void Launch()
		{
			GlobalEvent.BaseEvent<GameApp.MessageInterface.Launch>.Call();
			
			// The launch counter is bumped and saved at most once while AppLaunched stays set, and
			// only if RequiredPermit holds. The Launch message and Complete fire on every call.
			if (!Singleton<GameApp>.Instance.GameInternal.AppLaunched && Singleton<GameApp>.Instance.GameInternal.RequiredPermit)
			{
				Singleton<GameApp>.Instance.GameInternal.AppLaunched = true;
				
				Singleton<GameApp>.Instance.PromoParameters.LaunchCount++;
				Singleton<GameApp>.Instance.PromoParameters.Save();
				
				Debug.Log("[App]: Launch (all subsystem prepared)");
			}

			Complete.Execute();
		}
	}
}
