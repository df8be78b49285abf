/*
 * Picks a monetization variant when the Prepare input fires and writes it into the game's
 * monetization config. PrepareHandler reads the ABTestSetting record and uses AcceptedVariant when
 * it is zero or more. Otherwise it gives the user a saved group id and looks that group up in the
 * ABTestConfig JSON. The chosen 1-based variant selects an entry of ABTestVariants,
 * SetMonetizationConfig turns its counts into level index lists and saves them, and Complete fires
 * last.
 */
using System;
using System.Collections.Generic;

using Evrofen;
using DorvoRix;

using UnityEngine;
using UnityEngine.Events;

namespace MelriRa
{
	[ElementDefinition(Name = "AB Testing", Path = "_MelriRa/Build with Leo/AB Testing", Tooltip = "AB testing support")]
	public class ABTestSupport : Element
	{
		/// <summary>
		/// Counts of levels per tier, which SetMonetizationConfig lays out back to back from level
		/// index 0.
		/// </summary>
		[Serializable]
		private class ABTestMonetization
		{
			public bool UseAds;
			public int FreeLevels;
			public int RewardLevels;
			public int PaidLevels;
		}

		[Serializable]
		private class ABTestVariants
		{
			public ABTestMonetization[] Variants;
		}

		[Serializable]
		private class ABTestGroupConfig
		{
#pragma warning disable 0649
			/// <summary>
			/// Group id compared with the user's saved UserGroupId.
			/// </summary>
			public int Id;
			/// <summary>
			/// 1-based variant number given to users of this group.
			/// </summary>
			public int Variant;
#pragma warning restore 0649
		}

		[Serializable]
		private class ABTestConfig
		{
#pragma warning disable 0649
			public int Id;
			public ABTestGroupConfig[] TestingGroups;
#pragma warning restore 0649
		}

		public INPUT_POINT Prepare = new INPUT_POINT();
		public OUTPUT_POINT Complete = new OUTPUT_POINT();

		public override void Constructor()
		{
			Prepare.Handler = PrepareHandler;
		}

		private void PrepareHandler()
		{
			Debug.Log("[AB Testing]: Start Prepare");

			var abTestConfigName = "ABTestSetting";
			var setting = SingletonElement<SettingDB>.Instance[abTestConfigName];
			var abTestVariants = JsonUtility.FromJson<ABTestVariants>(setting.GetParamterValue<string>("ABTestVariants"));
			var acceptedVariant = setting.GetParamterValue<int>("AcceptedVariant");
			// A negative AcceptedVariant means no fixed variant, so the user's group decides it.
			if (acceptedVariant < 0)
			{
				// A negative id means the user has no group yet; the new id is sent to analytics
				// and saved, so later runs reuse it.
				if (GameApp.Instance.ABTestParameter.UserGroupId < 0)
				{
					// Rounding a float drawn between 1 and 10 gives whole ids 1 through 10, e.g.
					// 4.6 becomes 5; ids 1 and 10 each cover only half as wide a range as the
					// others.
					GameApp.Instance.ABTestParameter.UserGroupId = Mathf.RoundToInt(UnityEngine.Random.Range(1f, 10f));
					GameApp.Instance.AnalyticsWrapper.SendUserId(GameApp.Instance.ABTestParameter.UserGroupId.ToString());
					GameApp.Instance.ABTestParameter.Save();
				}
				Debug.LogFormat("[A/B Test]: user id = {0}", GameApp.Instance.ABTestParameter.UserGroupId);

				var abTestConfig = JsonUtility.FromJson<ABTestConfig>(setting.GetParamterValue<string>("ABTestConfig"));
				{
					// The first group whose Id matches sets the variant and ends the search.
					for (int i = 0; i < abTestConfig.TestingGroups.Length; ++i)
					{
						var group = abTestConfig.TestingGroups[i];
						if (group.Id == GameApp.Instance.ABTestParameter.UserGroupId)
						{
							acceptedVariant = group.Variant;
							break;
						}
					}
				}

				// The analytics event carries the test id and chosen variant and is raised only
				// while AppLaunched is false.
				if (!GameApp.Instance.GameInternal.AppLaunched)
					GlobalEvent.BaseEvent<GameApp.MessageInterface.Analytics.ABTest>.Call(new GameApp.MessageInterface.Analytics.ABTest(abTestConfig.Id, acceptedVariant));
			}

			// Variant numbers start at 1, so variant 2 selects Variants[1].
			SetMonetizationConfig(abTestVariants.Variants[acceptedVariant - 1]);

			Debug.Log("[AB Testing]: End Prepare");

			Complete.Execute();
		}

		/// <summary>
		/// Rebuilds the three level lists as consecutive ranges, e.g. FreeLevels 3, RewardLevels 2,
		/// PaidLevels 4 give free 0–2, reward 3–4 and paid 5–8; a count of zero leaves that list
		/// empty, and Save runs once after all three are built.
		/// </summary>
		private void SetMonetizationConfig(ABTestMonetization monetizationConfig)
		{
			GameApp.Instance.MonetizationConfig.UseAds = monetizationConfig.UseAds;
			GameApp.Instance.MonetizationConfig.FreeLevels = new List<int>();
			for(int i = 0; i < monetizationConfig.FreeLevels; i++)
			{
				GameApp.Instance.MonetizationConfig.FreeLevels.Add(i);
			}
			GameApp.Instance.MonetizationConfig.RewardLevels = new List<int>();
			for(int i = monetizationConfig.FreeLevels; i < (monetizationConfig.FreeLevels + monetizationConfig.RewardLevels); i++)
			{
				GameApp.Instance.MonetizationConfig.RewardLevels.Add(i);
			}
			GameApp.Instance.MonetizationConfig.PaidLevels = new List<int>();
			for(int i = monetizationConfig.FreeLevels + monetizationConfig.RewardLevels; i < (monetizationConfig.FreeLevels + monetizationConfig.RewardLevels + monetizationConfig.PaidLevels); i++)
			{
				GameApp.Instance.MonetizationConfig.PaidLevels.Add(i);
			}
			GameApp.Instance.MonetizationConfig.Save();
		}
	}
}
