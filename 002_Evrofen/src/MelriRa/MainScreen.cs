/*
 * Runs the main menu. On ShowMainScreen it either jumps straight to the levels screen, or opens
 * itself and then chains startup dialogs: language download or promo, then quality info, then
 * voice info, then possibly a menu interstitial. Its OpenWindow override first checks a permission
 * flag and internet status, showing alerts before the caller's completion runs. Every child window
 * receives ChildWindowOpened and ChildWindowClosed, so the menu stays non-interactive while
 * something covers it. The hardware back key quits only when the menu is interactive. The shop
 * button is disabled once levels are unlocked or a purchase succeeds.
 */
using System;
using System.Collections.Generic;
using Evrofen;
using Evrofen.Localization;
using DorvoRix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static MelriRa.Utils;

using MessageInterface = GameApp.MessageInterface;
using Animation = MelriRa.Utils.Animation;

namespace MelriRa
{
	[ElementDefinition(Name = "Main Screen", Path = "_MelriRa/Build with Leo/GUI/Screens", Tooltip = "main screen logic")]
	public class MainScreen: AbstractWindowElement
	{
		#region Define widget container

        [Header("Main Screen Widget Containers")]
		public VSObject SettingButtonContainer;
		public VSObject PlayButtonContainer;
		public VSObject AnotherGamesButtonContainer;
        public VSObject AnotherGameAnimationContainer;
		public VSObject ShopButtonContainer;

		#endregion

		#region Define localizable widgets

        [Header("Localizable Widgets")]
		public VSObject Logo;
		
		#endregion

		#region Define localization

        [Header("Localization")]
		public LocalizationTagDefinition LogoTag;
		public LocalizationTagDefinition QualityTag;
		public LocalizationTagDefinition VoiceTag;
		public LocalizationTagDefinition NoInternetTag;
		public LocalizationTagDefinition NoPermissionTag;

		#endregion

		#region Define output points

		public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();
		public OUTPUT_POINT MainButtonClick = new OUTPUT_POINT();
		public OUTPUT_POINT Reload = new OUTPUT_POINT();

		#endregion

		#region Handler events

		[GlobalEvent.HandlerEvent]
		private void OnShowMainScreen(MessageInterface.GUI.ShowMainScreen ev)
		{
			// showInformation shows at most two dialogs in sequence, quality info and then voice
			// info. Each appears only if it has not been shown this session and the user has not
			// suppressed it. The chain ends by re-enabling the menu and, while levels are locked,
			// requesting a "Menu_cp" interstitial. Each dialog's close callback starts the next
			// step, so the dialogs appear one at a time.
			var showInformation = new Action(() =>
			{
                var qualityInformation = new Action(() =>
                {
                    // Only the string Key of the localized resource is used, as the dialog text.
                    var data = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(QualityTag.Tag);

                    // The session flag is set before the dialog shows. The persistent suppression
                    // comes from the dialog's checkbox, saved in the result callback.
                    Singleton<GameApp>.Instance.GameInternal.QualityInfoShowed = true;

                    GlobalEvent.BaseEvent<MessageDialogWindow.Show>.Call(new MessageDialogWindow.Show(MessageDialogWindow.DialogTypeEnum.Yes, data.Key, true, (result, dontShowFlag) =>
                    {
                        // result is not used because the dialog offers only Yes. The don't-show
                        // checkbox is stored and saved right away.
                        Singleton<GameApp>.Instance.UserPermission.DontShowQualityInfo = dontShowFlag;
                        Singleton<GameApp>.Instance.UserPermission.Save();
                    }, ChildWindowOpened, () =>
                    {
                        // After the quality dialog closes, the voice dialog follows under the same
                        // conditions as the top-level voice branch. If it is skipped, the chain
                        // ends here.
                        if (!Singleton<GameApp>.Instance.GameInternal.VoiceInfoShowed && !Singleton<GameApp>.Instance.UserPermission.DontShowVoiceInfo)
                        {
                            var voiceInformation = new Action(() =>
                            {
                                var vdata = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(VoiceTag.Tag);
                                Singleton<GameApp>.Instance.GameInternal.VoiceInfoShowed = true;

                                GlobalEvent.BaseEvent<MessageDialogWindow.Show>.Call(new MessageDialogWindow.Show(MessageDialogWindow.DialogTypeEnum.Yes, vdata.Key, true, (result, dontShowFlag) =>
                                {
                                    Singleton<GameApp>.Instance.UserPermission.DontShowVoiceInfo = dontShowFlag;
                                    Singleton<GameApp>.Instance.UserPermission.Save();
                                }, ChildWindowOpened, () =>
                                {
                                    ChildWindowClosed();
                                    // Interstitials on the menu are only requested while
                                    // the levels are locked.
                                    if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels)
                                    {
                                        GlobalEvent.BaseEvent<GamesAds.ShowAds>.Call(new GamesAds.ShowAds(GamesAds.AdsTypeEnum.INTERSTITIAL, "Menu_cp"));
                                    }
                                }));
                            });

                            voiceInformation();
                        }
                        else
                        {
                            ChildWindowClosed();
                            if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels)
                            {
                                GlobalEvent.BaseEvent<GamesAds.ShowAds>.Call(new GamesAds.ShowAds(GamesAds.AdsTypeEnum.INTERSTITIAL, "Menu_cp"));
                            }
                        };
                    }));
                });

				// The quality dialog takes precedence. Voice info is shown directly only when
				// quality info is skipped.
				if (!Singleton<GameApp>.Instance.UserPermission.DontShowQualityInfo && !Singleton<GameApp>.Instance.GameInternal.QualityInfoShowed)
				{
					qualityInformation();
				}
                else if (!Singleton<GameApp>.Instance.GameInternal.VoiceInfoShowed && !Singleton<GameApp>.Instance.UserPermission.DontShowVoiceInfo)
                {
                    var voiceInformation = new Action(() =>
                    {
                        var data = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(VoiceTag.Tag);
                        Singleton<GameApp>.Instance.GameInternal.VoiceInfoShowed = true;

                        GlobalEvent.BaseEvent<MessageDialogWindow.Show>.Call(new MessageDialogWindow.Show(MessageDialogWindow.DialogTypeEnum.Yes, data.Key, true, (result, dontShowFlag) =>
                        {
                            Singleton<GameApp>.Instance.UserPermission.DontShowVoiceInfo = dontShowFlag;
                            Singleton<GameApp>.Instance.UserPermission.Save();
                        }, ChildWindowOpened, () =>
                        {
                            ChildWindowClosed();
                            if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels)
                            {
                                GlobalEvent.BaseEvent<GamesAds.ShowAds>.Call(new GamesAds.ShowAds(GamesAds.AdsTypeEnum.INTERSTITIAL, "Menu_cp"));
                            }
                        }));
                    });

                    voiceInformation();
                }
                else
				{
                    // With no dialogs to show, the menu is re-enabled immediately.
                    ChildWindowClosed();
					if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels)
					{
						GlobalEvent.BaseEvent<GamesAds.ShowAds>.Call(new GamesAds.ShowAds(GamesAds.AdsTypeEnum.INTERSTITIAL, "Menu_cp"));
					}
				}
			});

			openedFeedback = ev.Opened;
			closedFeedback = ev.Closed;

			// This path makes the menu visible instantly instead of calling OpenWindow. It skips
			// the open animation, the permission and internet alerts, and the dialog chain, and
			// opens the levels screen on top.
			if (ev.GoToLevelsScreen)
			{
				isVisible = true;

				window.alpha = 1;
				window.blocksRaycasts = true;
				window.gameObject.SetActive(true);

				GlobalEvent.BaseEvent<MessageInterface.Analytics.LevelsScreenOpened>.Call(new MessageInterface.Analytics.LevelsScreenOpened(MessageInterface.Analytics.LevelsScreenOpened.SourceEnum.FromInteractive));
				GlobalEvent.BaseEvent<MessageInterface.GUI.ShowLevelsScreen>.Call(new MessageInterface.GUI.ShowLevelsScreen(false, () =>
				{
					ChildWindowOpened();
					// The "Free_levels" interstitial needs three things: the last level is free,
					// ads are enabled in the monetization config, and levels are still locked.
					if (Singleton<GameApp>.Instance.GameInternal.LastLevelIsFree && Singleton<GameApp>.Instance.MonetizationConfig.UseAds && !Singleton<GameApp>.Instance.GameSave.UnlockLevels)
					{
						GlobalEvent.BaseEvent<GamesAds.ShowAds>.Call(new GamesAds.ShowAds(GamesAds.AdsTypeEnum.INTERSTITIAL, "Free_levels"));
					}
				}, ChildWindowClosed));
			}
			else
			{
				OpenWindow(() =>
				{
					// Language selection comes first and needs internet. The flag is cleared
					// before the window is shown, so it is offered once, and the info chain runs
					// after it closes.
					if (Singleton<GameApp>.Instance.GameInternal.LanguageNeedDownload && Singleton<GameApp>.Instance.Statuses.InternetAvailable)
					{
						Singleton<GameApp>.Instance.GameInternal.LanguageNeedDownload = false;
						GlobalEvent.BaseEvent<MessageInterface.GUI.ShowLanguages>.Call(new MessageInterface.GUI.ShowLanguages(ChildWindowOpened, () =>
						{
							showInformation();
						}));
					}
					else if (!Singleton<GameApp>.Instance.PromoController.ShowIfPossible(PromoControllerWrapper.PromoPlaceTypeEnum.MainScreen, (Action)(ChildWindowOpened), (Action) showInformation))
					{
						showInformation();
					}

					// From the second launch onward, the highlight on the other-games button is
					// shown when the stored version differs from the OTGVersion setting. Clicking
					// that button hides it.
					if (Singleton<GameApp>.Instance.PromoParameters.LaunchCount > 1)
					{
                        var storedVersion = Singleton<GameApp>.Instance.AnotherGames.GetStoredVersion();
                        var version = SingletonElement<SettingDB>.Instance["GameGlobalSetting"].GetParamterValue<int>("OTGVersion");

                        if (storedVersion != version)
                        {
                            AnotherGameAnimationContainer.Get<GameObject>().SetActive(true);
                        }
                        else
                        {
                            AnotherGameAnimationContainer.Get<GameObject>().SetActive(false);
                        }
					}
				});
			}
		}

		[GlobalEvent.HandlerEvent]
		private void OnHardwareBack(MessageInterface.HardwareBack ev)
		{
			// interactable is false while any child window is open, so the back key quits only
			// when the menu itself is on top.
			if (window.interactable)
			{
				Application.Quit();
			}
		}

		#endregion

		#region Prepare widgets

		protected override void PrepareWidgets()
		{
			// Button animation strengths and durations come from the GUIAnimationSetting entry of
			// the settings database.
			var animationSetting = SingletonElement<SettingDB>.Instance["GUIAnimationSetting"];

			// Buttons

			Utils.GUI.ButtonSubscribe(SettingButtonContainer, SettingButtonClick);
			Utils.GUI.ButtonSubscribe(PlayButtonContainer, PlayButtonClick);
			Utils.GUI.ButtonSubscribe(AnotherGamesButtonContainer, AnotherGamesButtonClick);

			var scalingPower = animationSetting.GetParamterValue<float>("ButtonScalingPower");
			var scalingTime = animationSetting.GetParamterValue<float>("ButtonScalingTime");

			var pulsationPower = animationSetting.GetParamterValue<float>("ButtonPulsationPower");
			var pulsationTime = animationSetting.GetParamterValue<float>("ButtonPulsationTime");

			Animation.ButtonScaling(SettingButtonContainer, scalingPower, scalingTime);
			Animation.ButtonScaling(AnotherGamesButtonContainer, scalingPower, scalingTime);
            // The shop button is wired and animated only while levels are locked. Otherwise it is
            // shown disabled and never subscribed.
            if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels)
            {
                Utils.GUI.ButtonSubscribe(ShopButtonContainer, ShopButtonClick);
                Animation.ButtonScaling(ShopButtonContainer, scalingPower, scalingTime);
            }
            else
            {
                Utils.GUI.SetWidgetInteractible(ShopButtonContainer, false);
            }
			Animation.ButtonPulsation(PlayButtonContainer, pulsationPower, pulsationTime);
		}

		protected override void LocalizationSubscribe()
		{
			// The logo sprite is swapped per language and resized to its native size.
			LogoTag.SubsribeToChanged(data =>
			{
				var logo = Logo.Get<Image>();
				logo.sprite = data as Sprite;
				logo.SetNativeSize();
			});
		}

		protected override void LocalizationUnsubscribe()
		{
			LogoTag.Unsubscribe();
		}

		#endregion

		#region Behaviour

		protected override void OpenWindow(Action complete = null)
		{
			// The base open animation runs first. If RequiredPermit is false, an alert is shown
			// whose close fires the Reload output, and complete is not invoked. If offline with
			// levels locked, a no-internet alert runs complete after it closes. Otherwise complete
			// runs directly.
			base.OpenWindow(() =>
			{
				if (!Singleton<GameApp>.Instance.GameInternal.RequiredPermit)
				{
					var data = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(NoPermissionTag.Tag);
					GlobalEvent.BaseEvent<MessageInterface.GUI.ShowAlert>.Call(new MessageInterface.GUI.ShowAlert(data.Key, ChildWindowOpened, () =>
					{
						Reload.Execute();
					}));
				}
				else
				{
					if (!Singleton<GameApp>.Instance.Statuses.InternetAvailable && !Singleton<GameApp>.Instance.GameSave.UnlockLevels)
					{
						var data = (KeyValuePair<string, Font>)Singleton<GameLocalization>.Instance.GetResourceByTag(NoInternetTag.Tag);

						GlobalEvent.BaseEvent<MessageInterface.GUI.ShowAlert>.Call(new MessageInterface.GUI.ShowAlert(data.Key, ChildWindowOpened, () =>
						{
							ChildWindowClosed();
							complete?.Invoke();
						}));
					}
					else
					{
						complete?.Invoke();
					}
				}
			});
		}

		#endregion

		#region Button logic

		private void SettingButtonClick()
		{
			ButtonClick.Execute();
			GlobalEvent.BaseEvent<MessageInterface.GUI.ShowSetting>.Call(new MessageInterface.GUI.ShowSetting(ChildWindowOpened, ChildWindowClosed));
		}

		private void PlayButtonClick()
		{
			MainButtonClick.Execute();
			GlobalEvent.BaseEvent<MessageInterface.Analytics.LevelsScreenOpened>.Call(new MessageInterface.Analytics.LevelsScreenOpened(MessageInterface.Analytics.LevelsScreenOpened.SourceEnum.FromMainMenu));
			GlobalEvent.BaseEvent<MessageInterface.GUI.ShowLevelsScreen>.Call(new MessageInterface.GUI.ShowLevelsScreen(true, ChildWindowOpened, ChildWindowClosed));
		}

		private void AnotherGamesButtonClick()
		{
			ButtonClick.Execute();
            AnotherGameAnimationContainer.Get<GameObject>().SetActive(false);
			GlobalEvent.BaseEvent<MessageInterface.Analytics.AnotherGameOpened>.Call(new MessageInterface.Analytics.AnotherGameOpened(MessageInterface.Analytics.AnotherGameOpened.SourceEnum.Menu));
			GlobalEvent.BaseEvent<MessageInterface.GUI.ShowAnotherGames>.Call(new MessageInterface.GUI.ShowAnotherGames(ChildWindowOpened, ChildWindowClosed));
		}

		private void ShopButtonClick()
		{
			ButtonClick.Execute();
            GlobalEvent.BaseEvent<MessageInterface.Analytics.ShopOpened>.Call(new MessageInterface.Analytics.ShopOpened(MessageInterface.Analytics.ShopOpened.SourceEnum.ShopMainMenu));
			GlobalEvent.BaseEvent<MessageInterface.GUI.ShowShop>.Call(new MessageInterface.GUI.ShowShop(MessageInterface.GUI.ShowShop.Configuration.WithoutAd, ChildWindowOpened, ChildWindowClosed));
		}

		[GlobalEvent.HandlerEvent]
		private void OnProductPurchaseResult(PurchaseManager.ProductPurchaseResult ev)
        {
            // A Purchased result disables the shop button, and any other result re-enables it.
            if (PurchaseManager.PurchaseResultEnum.Purchased == ev.PurchaseResult)
            {
				Utils.GUI.SetWidgetInteractible(ShopButtonContainer, false);
            }
			else
			{
				Utils.GUI.SetWidgetInteractible(ShopButtonContainer, true);
			}
        }

		/// <summary>
		/// Locks the menu while a child window covers it. ChildWindowClosed undoes this, so every
		/// child window is given both callbacks as a pair.
		/// </summary>
		private void ChildWindowOpened()
		{
			window.interactable = false;
		}

		private void ChildWindowClosed()
		{
			window.interactable = true;
		}

		#endregion
	}
}
