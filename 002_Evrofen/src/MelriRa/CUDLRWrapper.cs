/*
 * Starts the CUDLR debug console server and exposes console commands that toggle subsystem flags
 * on GameApp, open the ads test screen, set the A/B test group and unlock levels. Constructor
 * creates one persistent server object when State is on. The static commands work on the GameApp
 * singleton directly, and the ones that change saved data save it and then reload scene 0, so the
 * game restarts with the change.
 */
using Evrofen;
using UnityEngine;
using DorvoRix;
using CUDLR;

namespace MelriRa
{
	[ElementDefinitionAttribute(Name = "CUDLR", Path = "_MelriRa/Common/Debugging", Tooltip = "CUDLR plugin wrapper")]
	public class CUDLRWrapper: Element
	{
		/// <summary>
		/// When false, Constructor starts no server, but the static commands stay declared.
		/// </summary>
		[ViewInDiagram]
		public bool State = true;

		public CUDLRWrapper()
		{
		}

		public override void Constructor()
		{
			if (State)
			{
				// Looking the holder up by name keeps a single server across scene loads, because
				// the created object survives them through DontDestroyOnLoad.
				GameObject holderCUDLR = GameObject.Find("#CUDLR");
				if (holderCUDLR == null)
				{
					holderCUDLR = new GameObject("#CUDLR", typeof(Server));
					GameObject.DontDestroyOnLoad(holderCUDLR);
				}
			}
		}

		[Command("Ads", "set Ads subsystem state [0 - disable, 1 - enable]", true)]
		public static void SetAdsState(string[] args)
		{
			Singleton<GameApp>.Instance.Statuses.UseAds = GetState(args);
		}

		[Command("Analytics", "set Analytics subsystem state [0 - disable, 1 - enable]", true)]
		public static void SetAnalyticsState(string[] args)
		{
			Singleton<GameApp>.Instance.Statuses.UseAnalytics = GetState(args);
		}

		[Command("Push", "set Push subsystem state [0 - disable, 1 - enable]", true)]
		public static void SetPushState(string[] args)
		{
			Singleton<GameApp>.Instance.Statuses.UsePush = GetState(args);
		}

		[Command("ParentalControl", "set ParentalControl subsystem state [0 - disable, 1 - enable]", true)]
		public static void SetParentalControlState(string[] args)
		{
			Singleton<GameApp>.Instance.Statuses.UseParentalControl = GetState(args);
		}

		[Command("Rate", "set Rate subsystem state [0 - disable, 1 - enable]", true)]
		public static void SetRateState(string[] args)
		{
			Singleton<GameApp>.Instance.Statuses.UseRate = GetState(args);
		}

		[Command("Promo", "set Promo manager subsystem state [0 - disable, 1 - enable]", true)]
		public static void SetPromoState(string[] args)
		{
			Singleton<GameApp>.Instance.Statuses.UsePromo = GetState(args);
		}

		[Command("IAP", "set IAP manager subsystem state [0 - disable, 1 - enable]", true)]
		public static void SetIAPState(string[] args)
		{
			Singleton<GameApp>.Instance.Statuses.UseIAP = GetState(args);
		}
	
		[Command("AdsTest", "show ads test screen", true)]
		public static void ShowAdsTestScreen()
		{
			Singleton<GameApp>.Instance.AdsWrapper.ShowTestScreen();
		}

		[Command("ABTestID", "set user group Id for A/B test", true)]
		public static void SetABTestUserID(string[] args)
		{
			// Takes exactly one argument, an integer group from 1 to 10 inclusive. For example,
			// "ABTestID 3" saves group 3 and reloads the first scene, while 0, 11 or text only log
			// an error.
			if (args.Length == 1)
			{
				int userGroupId = 1;
				if (!int.TryParse(args[0], out userGroupId))
				{
					Console.Log("wrong parse value");
				}
				else
				{
					if (userGroupId >= 1 && userGroupId <= 10)
					{
						Singleton<GameApp>.Instance.ABTestParameter.UserGroupId = userGroupId;
						Singleton<GameApp>.Instance.ABTestParameter.Save();
						UnityEngine.SceneManagement.SceneManager.LoadScene(0);
					}
					else
					{
						Console.Log("wrong value command");
					}
				}
			}
			else
			{
				Console.Log("wrong length command parameters");
			}
		}

		[Command("UnlockLevels", "unlock all levels", true)]
		public static void UnlockLevels()
		{
			Singleton<GameApp>.Instance.GameSave.UnlockLevels = true;
			Singleton<GameApp>.Instance.GameSave.Save();
			UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		}

		/// <summary>
		/// Turns the argument into the new flag: a parsed value of 1 gives true and any other
		/// parsed value gives false. An unparsable argument makes TryParse leave 0, so it also
		/// gives false.
		/// </summary>
		private static bool GetState(string[] args)
		{
			int result = 1;
			if (args.Length != 1)
			{
				Console.Log("wrong command parameters");
			}
			else if (!int.TryParse(args[0], out result))
			{
				Console.Log("wrong command parameters");
			}
			return result == 1;
		}
	}
}
