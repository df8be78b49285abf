/*
 * Initializes the analytics wrapper during launch with tracking and location flags derived from
 * the user's country and permissions. It then creates one persistent helper object that pauses and
 * resumes the analytics session as the app is paused or loses focus and later comes back. Complete
 * fires on every path.
 */
using DorvoRix;
using Evrofen;
using UnityEngine;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "Games Analytics", Path = "_MelriRa/Common/Analytics", Tooltip = "games analytics")]
	public class GamesAnalytics: Element
	{
		/// <summary>
		/// OnApplicationPause and OnApplicationFocus both feed one pause state, and SetStatus acts
		/// only when that state changes. So pausing and losing focus together pause the session
		/// once; the state starts as not paused.
		/// </summary>
		public class ApplicationPauseHelper: MonoBehaviour
		{
			private bool _currentStatus;

			private void OnApplicationPause(bool pause)
			{
				SetStatus(pause);
			}

			private void OnApplicationFocus(bool focus)
			{
				SetStatus(!focus);
			}

			private void SetStatus(bool pauseStatus)
			{
				if (_currentStatus != pauseStatus)
				{
					_currentStatus = pauseStatus;
					if (pauseStatus)
					{
						Singleton<GameApp>.Instance.AnalyticsWrapper.PauseSession();
					}
					else
					{
						Singleton<GameApp>.Instance.AnalyticsWrapper.ResumeSession();						
					}
				}
			}
		}

		public INPUT_POINT Prepare = new INPUT_POINT();
		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		[ViewInDiagram]
		public bool HandleFirstActivationAsUpdate;

		[ViewInDiagram]
		public int TimeOutSession = 10;

		[ViewInDiagram]
		public bool LoggingEnabled = true;

		[ViewInDiagram]
		public bool CrashReports = true;

		public GamesAnalytics()
		{
		}

		public override void Constructor()
		{
			Prepare.Handler = PrepareHandler;
		}

		private void PrepareHandler()
		{			
			// Skipped entirely when analytics is off, or when data collection is globally disabled
			// outside EXCEPT_THE_COPPA. In that country the wrapper still initializes, with
			// tracking forced off below.
			if (!Singleton<GameApp>.Instance.Statuses.UseAnalytics || (Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection && Singleton<GameApp>.Instance.UserPermission.Country != GameApp.ContryTypeEnum.EXCEPT_THE_COPPA))
			{
                Complete.Execute();
				return;
			}

			Debug.Log("[Games Analytics]: Start Prepare");
			
			string YandexApiKey = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("YandexApiKey");
			// Location is used for OTHER, or for EXCEPT_THE_COPPA with GDPR accepted. Tracking is
			// on for every country except EXCEPT_THE_COPPA without GDPR acceptance. For example,
			// COPPA gives tracking on and location off.
			bool useAnalyticsLocation = Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.OTHER || (Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.EXCEPT_THE_COPPA && Singleton<GameApp>.Instance.UserPermission.GDPRAccept);
			bool useAnalytics = Singleton<GameApp>.Instance.UserPermission.Country != GameApp.ContryTypeEnum.EXCEPT_THE_COPPA || (Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.EXCEPT_THE_COPPA && Singleton<GameApp>.Instance.UserPermission.GDPRAccept);

			if (Singleton<GameApp>.Instance.UserPermission.GlobalDisablingDataCollection
				|| Singleton<GameApp>.Instance.UserPermission.Country == GameApp.ContryTypeEnum.UNDEFINED)
			{
				useAnalytics = false;
				useAnalyticsLocation = false;
			}

			Singleton<GameApp>.Instance.AnalyticsWrapper.Initialize(YandexApiKey, useAnalyticsLocation, HandleFirstActivationAsUpdate, TimeOutSession,
			                                                        LoggingEnabled, CrashReports, useAnalytics);
			
			Debug.Log("[Games Analytics]: End Prepare, Status = [{0}], GA = [{1}], Location = [{2}]".Fmt(Singleton<GameApp>.Instance.AnalyticsWrapper.IsInitialized, useAnalytics, useAnalyticsLocation));

			// The helper is looked up by name first, so repeated Prepare calls and scene loads
			// keep a single helper.
			GameObject helper = GameObject.Find("#ApplicationPauseHelper");
			if (helper == null)
			{
				helper = new GameObject("#ApplicationPauseHelper", typeof(ApplicationPauseHelper));
				GameObject.DontDestroyOnLoad(helper);
			}
			Complete.Execute();
		}
	}
}
