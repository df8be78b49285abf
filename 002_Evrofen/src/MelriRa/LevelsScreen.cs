/*
 * Builds the level-selection page of a snapping horizontal scroll once, at game launch. It then
 * re-shows that page whenever a ShowLevelsScreen event arrives. Each card's buttons depend on the
 * monetization config: unlocked or free levels get Play, reward levels get ad and cooldown-timer
 * buttons, and paid levels get Buy. Card index i, builder index i and the level indices in the
 * monetization sets are kept aligned. _currentBuilders must already be set from PrepareWidgets
 * before the launch handler builds the cards. Cooldown timers live from each open until close or
 * dispose. Any child window (shop, promo, rate) makes the screen non-interactive until it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrofen;
using DorvoRix;
using static MelriRa.TaskManager;
using UnityEngine;
using UnityEngine.UI.Extensions;
using static MelriRa.CommonController.MessageInterface;

namespace MelriRa
{
    [ElementDefinition(Name = "Levels Screen", Path = "_MelriRa/Build with Leo/GUI/Screens",
        Tooltip = "levels screen logic")]
    public class LevelsScreen : AbstractWindowElement
    {
        [Header("Levels Widget Containers")] public VSObject ReturnButtonContainer;
        public VSObject LeftScrollingButtonContainer;
        public VSObject RightScrollingButtonContainer;
        public VSObject LevelsScrollContainer;
        /// <summary>
        /// The object in LevelCardContainer is the template that is cloned once per level, and its
        /// parent receives every clone. The object in LevelCardVirtualContainer is cloned only as
        /// empty filler for the last row.
        /// </summary>
        public VSObject LevelCardContainer;
        public VSObject LevelCardVirtualContainer;

        public OUTPUT_POINT ButtonClick = new OUTPUT_POINT();
        public OUTPUT_POINT ScrollClick = new OUTPUT_POINT();
        public OUTPUT_POINT BlockTimerClick = new OUTPUT_POINT();
        /// <summary>
        /// PlayChooseCar carries true once a fresh open has settled (directly or after its promo
        /// closes). It carries false on close and whenever a child window opens.
        /// </summary>
        public OUTPUT_POINT<bool> PlayChooseCar = new OUTPUT_POINT<bool>();

        public int LevelsViewCount = 3;

        private ObjectBuilderSet _currentBuilders;
        /// <summary>
        /// Stars progress is stored as a fraction, and each third of it is one star.
        /// </summary>
        private readonly float _progressPerStar = 1f / 3f;
        /// <summary>
        /// These strings must match child object names inside the card prefab. Every transform.Find
        /// below depends on them.
        /// </summary>
        private readonly string _playButton = "Play";
        private readonly string _adsEnabledButton = "AdsEnabled";
        private readonly string _adsDisabledButton = "AdsDisabled";
        private readonly string _buyButton = "Buy";
        private readonly string _previewImage = "Preview";
        /// <summary>
        /// Holds the reward cooldown countdown tasks, which are re-created on each open and cleared
        /// on close or dispose.
        /// </summary>
        private readonly TaskManager _rewardTimers = new TaskManager();

        private ScrollSnap _scrollSnap;
        /// <summary>
        /// The cooldown length is in hours (it is passed to AddHours). The value is replaced from
        /// GameLocalSetting at launch.
        /// </summary>
        private float _rewardBlockTime = 8f;
        /// <summary>
        /// True means the open came from outside a finished game. It makes OpenWindow start at page
        /// 0 and show the after-main promo.
        /// </summary>
        private bool _resetLevelsPosition;

        private readonly List<ITask> _rewardTasks = new List<ITask>();
        /// <summary>
        /// Holds only the real level cards, never the filler cards, so _levelCards[i] matches
        /// _currentBuilders.ObjectBuilders[i].
        /// </summary>
        private readonly List<GameObject> _levelCards = new List<GameObject>();

        [GlobalEvent.HandlerEvent]
        void OnShowLevelsScreen(GameApp.MessageInterface.GUI.ShowLevelsScreen ev)
        {
            // The flag must be stored before OpenWindow runs, because OpenWindow and the
            // completion callback both read it.
            _resetLevelsPosition = ev.ResetLevelsPosition;
            openedFeedback = ev.Opened;
            closedFeedback = ev.Closed;

            // Reward buttons and timers are refreshed before the fade-in, so an expired cooldown
            // already shows the ad button when the screen appears.
            UpdateRewardLevelsState();
            OpenWindow(() =>
            {
                // On a fresh open, PlayChooseCar is raised right away unless the
                // LevelsScreenAfterMain promo is shown. In that case the signal waits for the
                // promo's close callback.
                if (_resetLevelsPosition)
                {
                    void PopupClosed()
                    {
                        ChildWindowClosed();
                        PlayChooseCar.Execute(true);
                    }

                    if (Singleton<GameApp>.Instance.PromoController.ShowIfPossible(
                        PromoControllerWrapper.PromoPlaceTypeEnum.LevelsScreenAfterMain, (Action) ChildWindowOpened,
                        (Action) PopupClosed))
                        return;

                    PlayChooseCar.Execute(true);
                }
                else
                {
                    // After a game, only the promo may appear, and PlayChooseCar is not raised
                    // here.
                    Singleton<GameApp>.Instance.PromoController.ShowIfPossible(
                        PromoControllerWrapper.PromoPlaceTypeEnum.LevelsScreenAfterGame, (Action) ChildWindowOpened,
                        (Action) ChildWindowClosed);
                }
            });
        }

        [GlobalEvent.HandlerEvent]
        void OnHardwareBack(GameApp.MessageInterface.HardwareBack ev)
        {
            // Back is ignored while the screen is fading in, showing an ad, or covered by a child
            // window, because each of those leaves it non-interactive.
            if (window.interactable)
                ReturnButtonClick();
        }

        /// <summary>
        /// This replaces the base open so the scroll page is set before the fade. A fresh open
        /// starts at page 0, and a return from a game restores the page saved in OnStartLevel.
        /// </summary>
        protected override void OpenWindow(Action complete = null)
        {
            openedFeedback?.Invoke();
            isVisible = true;
            Window.Get<GameObject>().SetActive(true);
            if (_resetLevelsPosition)
                _scrollSnap.SetPage(0);
            else
                _scrollSnap.SetPage(Singleton<GameApp>.Instance.GameInternal.LastLevelsScrollPage);

            // Input is enabled only after the alpha tween reaches 1, so taps during the fade do
            // nothing.
            windowTaskManager.AddTask(Utils.Tween.Float(0, 1, OpenTime, value => { window.alpha = value; }), () =>
            {
                window.interactable = true;
                window.blocksRaycasts = true;
                Open.Execute();
                complete?.Invoke();
            });
        }

        protected override void CloseWindow(Action complete = null)
        {
            PlayChooseCar.Execute(false);
            // Stopping the countdown tasks keeps them from updating hidden cards.
            // UpdateRewardLevelsState starts new ones on the next open.
            ClearRewardTimers();
            base.CloseWindow(complete);
        }

        protected override void PrepareWidgets()
        {
            var levelsScrollGameObject = LevelsScrollContainer.Get<GameObject>();
            _scrollSnap = levelsScrollGameObject.GetComponent<ScrollSnap>();
            // The result is stored for PrepareLevelCards and for every later per-card loop, all of
            // which index ObjectBuilders without a null check.
            GetBuildersSet.Call(new GetBuildersSet(result => { _currentBuilders = result; }));
        }

        [GlobalEvent.HandlerEvent]
        void OnGameAppLaunch(GameApp.MessageInterface.Launch ev)
        {
            var guiAnimationSetting = SettingDB.Instance["GUIAnimationSetting"];
            var buttonPower = guiAnimationSetting.GetParamterValue<float>("ButtonScalingPower");
            var buttonTime = guiAnimationSetting.GetParamterValue<float>("ButtonScalingTime");

            _rewardBlockTime =
                SettingDB.Instance["GameLocalSetting"].GetParamterValue<float>("RewardBlockTime");

            // Both scroll arrows only report a click through ScrollClick. No page change is done
            // here.
            Utils.GUI.ButtonSubscribe(ReturnButtonContainer, () => ReturnButtonClick());
            Utils.GUI.ButtonSubscribe(LeftScrollingButtonContainer, () => ScrollClick.Execute());
            Utils.GUI.ButtonSubscribe(RightScrollingButtonContainer, () => ScrollClick.Execute());

            Utils.Animation.ButtonScaling(ReturnButtonContainer, buttonPower, buttonTime);
            Utils.Animation.ButtonScaling(LeftScrollingButtonContainer, buttonPower, buttonTime);
            Utils.Animation.ButtonScaling(RightScrollingButtonContainer, buttonPower, buttonTime);

            // Cards are built once per launch. Later opens only refresh reward state, and a
            // purchase rewires the existing cards.
            PrepareLevelCards(buttonPower, buttonTime);
        }

        [GlobalEvent.HandlerEvent]
        private void OnShowAds(GamesAds.ShowAds ev)
        {
            // Input stays disabled for the length of an ad, until OnAdsResult turns it back on.
            window.interactable = false;
        }

        [GlobalEvent.HandlerEvent]
        private void OnAdsResult(GamesAds.AdsResult ev)
        {
            window.interactable = true;
        }

        [GlobalEvent.HandlerEvent]
        void OnPurchaseResult(PurchaseManager.ProductPurchaseResult ev)
        {
            // Only a completed purchase changes the cards. Any other result leaves them as they
            // were.
            if (ev.PurchaseResult != PurchaseManager.PurchaseResultEnum.Purchased)
                return;

            // After a purchase, every real card becomes a play-only card: its ad and Buy buttons
            // are hidden and its Play and preview clicks are rewired.
            for (int i = 0; i < _levelCards.Count; i++)
            {
                ObjectBuilder objectBuilder = _currentBuilders.ObjectBuilders[i];

                GameObject levelCardClone = _levelCards[i];
                var adsEnabledButton = levelCardClone.transform
                    .Find(_adsEnabledButton).GetComponent<UnityEngine.UI.Button>();
                var adsDisabledButton = levelCardClone.transform
                    .Find(_adsDisabledButton).GetComponent<UnityEngine.UI.Button>();
                var buyButton = levelCardClone.transform.Find(_buyButton).GetComponent<UnityEngine.UI.Button>();

                adsEnabledButton.gameObject.SetActive(false);
                adsDisabledButton.gameObject.SetActive(false);
                buyButton.gameObject.SetActive(false);

                var playButton = levelCardClone.transform.Find(_playButton).GetComponent<UnityEngine.UI.Button>();
                var previewImage = levelCardClone.transform.Find(_previewImage).GetComponent<UnityEngine.UI.Image>();
                var imageButton = previewImage.GetComponent<UnityEngine.UI.Button>();

                // Old listeners are removed first, so a card that was already free doesn't start
                // the level twice from one tap.
                imageButton.onClick.RemoveAllListeners();
                playButton.onClick.RemoveAllListeners();

                imageButton.onClick.AddListener(() =>
                {
                    // Both the button and the preview are disabled on the first tap, so a second
                    // tap can't start the level again while it loads.
                    playButton.interactable = false;
                    imageButton.interactable = false;
                    StartLevel.Call(new StartLevel(objectBuilder.Level.Name,
                        previewImage.sprite, saveToLevelStates: false));
                });

                playButton.gameObject.SetActive(true);
                playButton.onClick.AddListener(() =>
                {
                    playButton.interactable = false;
                    imageButton.interactable = false;
                    StartLevel.Call(new StartLevel(objectBuilder.Level.Name,
                        previewImage.sprite, saveToLevelStates: false));
                });
            }
        }

        [GlobalEvent.HandlerEvent]
        void OnStartLevel(CommonController.MessageInterface.StartLevel ev)
        {
            // The current page is saved so that the next open after the game (with no reset)
            // returns to the same page.
            Singleton<GameApp>.Instance.GameInternal.LastLevelsScrollPage = _scrollSnap.CurrentPage();
        }

        private void ReturnButtonClick()
        {
            ButtonClick.Execute();
            // ButtonClick is raised before closing, so its listeners run while the screen is still
            // visible.
            CloseWindow();
        }

        private void PrepareLevelCards(float buttonScalingPower, float buttonScalingTime)
        {
            var levelCard = LevelCardContainer.Get<GameObject>();
            var levelCardVirtual = LevelCardVirtualContainer.Get<GameObject>();
            
            // The slot count is rounded up to whole rows of three, with a full extra row when the
            // count is already a multiple of three. For example, 7 builders give (2+1)*3 = 9 slots
            // (7 cards and 2 fillers), and 6 builders give (2+1)*3 = 9 slots (6 cards and 3
            // fillers).
            var levelsViewCountCalc = (Mathf.FloorToInt(_currentBuilders.ObjectBuilders.Length / 3f) + 1) * 3;
            for (int i = 0; i < levelsViewCountCalc; i++)
            {
                if (i < _currentBuilders.ObjectBuilders.Length)
                {
                    ObjectBuilder objectBuilder = _currentBuilders.ObjectBuilders[i];
                    var levelPreview = objectBuilder.Preview;
                    GameObject levelCardClone = UnityEngine.Object.Instantiate(levelCard);
                    levelCardClone.SetActive(true);
                    // Each clone is parented next to the template, so cards appear in builder
                    // order after it.
                    levelCardClone.transform.SetParent(levelCard.transform.parent);
                    levelCardClone.transform.localScale = Vector3.one;
                    _levelCards.Add(levelCardClone);
                    var previewImage = levelCardClone.transform.Find(_previewImage)
                        .GetComponent<UnityEngine.UI.Image>();
                    previewImage.sprite = levelPreview;
                    // Switching on a bool sends unlocked or free levels to the true case. The
                    // false cases are tried in order, so an index listed as both reward and paid
                    // gets the reward buttons. An index in neither set gets no button, only its
                    // preview and stars.
                    switch (Singleton<GameApp>.Instance.GameSave.UnlockLevels ||
                            Singleton<GameApp>.Instance.MonetizationConfig.FreeLevels.Contains(i))
                    {
                        case true:
                        {
                            var playButton = levelCardClone.transform.Find(_playButton)
                                .GetComponent<UnityEngine.UI.Button>();
                            var imageButton = previewImage.GetComponent<UnityEngine.UI.Button>();
                            // Tapping the preview image does the same as Play. Both controls are
                            // disabled on the first tap.
                            imageButton.onClick.AddListener(() =>
                            {
                                playButton.interactable = false;
                                imageButton.interactable = false;
                                CommonController.MessageInterface.StartLevel.Call(
                                    new CommonController.MessageInterface.StartLevel(
                                        objectBuilder.Level.Name, levelPreview,
                                        saveToLevelStates: !Singleton<GameApp>.Instance.GameSave.UnlockLevels));
                            });

                            playButton.gameObject.SetActive(true);
                            playButton.onClick.AddListener(() =>
                            {
                                playButton.interactable = false;
                                imageButton.interactable = false;
                                CommonController.MessageInterface.StartLevel.Call(
                                    new CommonController.MessageInterface.StartLevel(
                                        objectBuilder.Level.Name, levelPreview,
                                        saveToLevelStates: !Singleton<GameApp>.Instance.GameSave.UnlockLevels));
                            });

                            Utils.Animation.ButtonScaling(new VSObject(playButton.gameObject), buttonScalingPower,
                                buttonScalingTime);

                            break;
                        }
                        case false when Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Contains(i):
                        {
                            // levelData is captured once here, and the ad callback later writes
                            // its reward time into this same object before saving.
                            var levelData = Singleton<GameApp>.Instance.GameSave.GetLevelData(objectBuilder.Level.Name);
                            var adsEnabledButton = levelCardClone.transform.Find(_adsEnabledButton)
                                .GetComponent<UnityEngine.UI.Button>();
                            var adsDisabledButton = levelCardClone.transform.Find(_adsDisabledButton)
                                .GetComponent<UnityEngine.UI.Button>();

                            // The shop opens in its WithAd mode. If the result is true, the reward
                            // time is stamped, saved, and the level starts. If it is false, the
                            // button becomes usable again.
                            adsEnabledButton.onClick.AddListener(() =>
                            {
                                adsEnabledButton.interactable = false;
                                GameApp.MessageInterface.Analytics.ShopOpened.Call(
                                    new GameApp.MessageInterface.Analytics.ShopOpened(
                                        GameApp.MessageInterface.Analytics.ShopOpened.SourceEnum
                                            .ShopReward));
                                GameApp.MessageInterface.GUI.ShowShop.Call(
                                    new GameApp.MessageInterface.GUI.ShowShop(
                                        GameApp.MessageInterface.GUI.ShowShop.Configuration.WithAd,
                                        result =>
                                        {
                                            if (result)
                                            {
                                                // The time is stored as DateTime.ToBinary.
                                                // UpdateRewardLevelsState reads it back with
                                                // FromBinary and adds _rewardBlockTime hours to find
                                                // when the cooldown ends.
                                                levelData.LastRewardTime = DateTime.Now.ToBinary();
                                                Singleton<GameApp>.Instance.GameSave.Save();
                                                CommonController.MessageInterface.StartLevel.Call(
                                                    new CommonController.MessageInterface.StartLevel(
                                                        objectBuilder.Level.Name, levelPreview,
                                                        saveToLevelStates: false));
                                            }
                                            else
                                            {
                                                adsEnabledButton.interactable = true;
                                            }
                                        }, ChildWindowOpened, ChildWindowClosed));
                            });

                            // The cooldown button opens the shop in its AdBlocked mode. If the
                            // result is true, the level starts without stamping a new reward time.
                            adsDisabledButton.onClick.AddListener(() =>
                            {
                                adsDisabledButton.interactable = false;
                                GameApp.MessageInterface.Analytics.ShopOpened.Call(
                                    new GameApp.MessageInterface.Analytics.ShopOpened(
                                        GameApp.MessageInterface.Analytics.ShopOpened.SourceEnum
                                            .ShopRewardTimer));
                                GameApp.MessageInterface.GUI.ShowShop.Call(
                                    new GameApp.MessageInterface.GUI.ShowShop(
                                        GameApp.MessageInterface.GUI.ShowShop.Configuration.AdBlocked,
                                        result =>
                                        {
                                            if (result)
                                                CommonController.MessageInterface.StartLevel.Call(
                                                    new CommonController.MessageInterface.StartLevel(
                                                        objectBuilder.Level.Name, levelPreview,
                                                        saveToLevelStates: false));
                                            else
                                                adsDisabledButton.interactable = true;
                                        }, ChildWindowOpened, ChildWindowClosed));
                            });

                            // Which of the two ad buttons is visible is not set here.
                            // UpdateRewardLevelsState sets it on every open.
                            Utils.Animation.ButtonScaling(new VSObject(adsEnabledButton.gameObject), buttonScalingPower,
                                buttonScalingTime);
                            Utils.Animation.ButtonScaling(new VSObject(adsDisabledButton.gameObject),
                                buttonScalingPower, buttonScalingTime);
                            break;
                        }
                        case false when
                            Singleton<GameApp>.Instance.MonetizationConfig.PaidLevels.Contains(i):
                        {
                            var buyButton = levelCardClone.transform.Find(_buyButton)
                                .GetComponent<UnityEngine.UI.Button>();

                            // The Buy button is never disabled, so a failed or cancelled purchase
                            // needs no re-enable.
                            buyButton.gameObject.SetActive(true);
                            buyButton.onClick.AddListener(() =>
                            {
                                GameApp.MessageInterface.Analytics.ShopOpened.Call(
                                    new GameApp.MessageInterface.Analytics.ShopOpened(
                                        GameApp.MessageInterface.Analytics.ShopOpened.SourceEnum.ShopPremium));
                                GameApp.MessageInterface.GUI.ShowShop.Call(
                                    new GameApp.MessageInterface.GUI.ShowShop(
                                        GameApp.MessageInterface.GUI.ShowShop.Configuration.WithoutAd,
                                        result =>
                                        {
                                            if (result)
                                                CommonController.MessageInterface.StartLevel.Call(
                                                    new CommonController.MessageInterface.StartLevel(
                                                        objectBuilder.Level.Name, levelPreview,
                                                        saveToLevelStates: false));
                                        }, ChildWindowOpened, ChildWindowClosed));
                            });

                            Utils.Animation.ButtonScaling(new VSObject(buyButton.gameObject), buttonScalingPower,
                                buttonScalingTime);
                            break;
                        }
                    }

                    // Stars are filled on every real card, whatever its unlock type.
                    FillStarsForLevelCard(levelCardClone, objectBuilder.Level.Name);
                }
                else
                {
                    // Filler cards are never added to _levelCards, so the purchase and reward
                    // loops never touch them.
                    GameObject levelCardCloneVirtual = UnityEngine.Object.Instantiate(levelCardVirtual);
                    levelCardCloneVirtual.SetActive(true);
                    levelCardCloneVirtual.transform.SetParent(levelCard.transform.parent);
                    levelCardCloneVirtual.transform.localScale = Vector3.one;
                }
            }
        }

        private void UpdateRewardLevelsState()
        {
            // When all levels are unlocked, reward cards are left as they are.
            if (Singleton<GameApp>.Instance.GameSave.UnlockLevels)
                return;

            for (int i = 0; i < _levelCards.Count; i++)
            {
                if (!Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Contains(i))
                    continue;

                ObjectBuilder objectBuilder = _currentBuilders.ObjectBuilders[i];
                GameObject levelCardClone = _levelCards[i];
                var levelData = Singleton<GameApp>.Instance.GameSave.GetLevelData(objectBuilder.Level.Name);
                var adsDisabledButton = levelCardClone.transform.Find(_adsDisabledButton).gameObject;
                var adsEnabledButton = levelCardClone.transform.Find(_adsEnabledButton).gameObject;

                // A zero time means the level was never rewarded or its cooldown was already
                // cleared, so the ad button is shown.
                if (levelData.LastRewardTime != 0)
                {
                    var timerText = adsDisabledButton.GetComponentInChildren<UnityEngine.UI.Text>();
                    DateTime blockedTime =
                        DateTime.FromBinary(levelData.LastRewardTime).AddHours(_rewardBlockTime);
                    // For example, a reward at 10:00 with an 8-hour block ends at 18:00. At 15:30
                    // about 2.5 hours remain, so the timer button is shown and counts down from
                    // 02:30:00.
                    if ((blockedTime.Subtract(DateTime.Now).TotalSeconds) > 0)
                    {
                        adsDisabledButton.SetActive(true);
                        adsEnabledButton.SetActive(false);

                        // The tween reports the remaining TimeSpan on each tick. Its completion
                        // callback swaps back to the ad button.
                        _rewardTimers.AddTask(Utils.Tween.DateTimeTimer(blockedTime,
                                timeSpan =>
                                {
                                    // Each part is zero-padded to two digits. TimeSpan.Hours
                                    // leaves out whole days.
                                    timerText.text = $"{(timeSpan.Hours < 10 ? $"0{timeSpan.Hours}" : timeSpan.Hours.ToString())}" +
                                                     $":{(timeSpan.Minutes < 10 ? $"0{timeSpan.Minutes}" : timeSpan.Minutes.ToString())}" +
                                                     $":{(timeSpan.Seconds < 10 ? $"0{timeSpan.Seconds}" : timeSpan.Seconds.ToString())}";
                                }),
                            () =>
                            {
                                adsDisabledButton.SetActive(false);
                                adsEnabledButton.SetActive(true);
                            }, TaskPriorityEnum.RunOutQueue);
                    }
                    else
                    {
                        // An expired cooldown is reset to zero and saved, so later opens go
                        // straight to the ad button.
                        levelData.LastRewardTime = 0;
                        Singleton<GameApp>.Instance.GameSave.Save();
                        adsDisabledButton.SetActive(false);
                        adsEnabledButton.SetActive(true);
                    }
                }
                else
                {
                    adsDisabledButton.SetActive(false);
                    adsEnabledButton.SetActive(true);
                }
            }
        }

        private void FillStarsForLevelCard(GameObject levelCardClone, string levelName)
        {
            // The match is by exact ordinal name. If the level has no stored state, the card keeps
            // its unfilled stars.
            var levelData = Singleton<GameApp>.Instance.GameSave.LevelStates.Find(data =>
                string.Compare(data.Name, levelName, StringComparison.Ordinal) == 0);

            if (levelData == null)
                return;

            var starsParent = levelCardClone.transform.Find("Stars");
            // For example, Stars 0.5 divided by a third gives 1.5, so one star is full and the
            // second is half filled.
            var stars = levelData.Stars / _progressPerStar;
            var fillingStarsCount = (int) stars;

            for (int i = 0; i < fillingStarsCount; i++)
            {
                var starImage = starsParent.GetChild(i).GetComponent<UnityEngine.UI.Image>();
                starImage.fillAmount = 1;
            }

            // With three full stars there is no partial star left to fill. Otherwise, the star
            // right after the full ones gets the fractional remainder.
            if (fillingStarsCount >= 3)
                return;

            var starImageProgress = starsParent.GetChild(fillingStarsCount).GetComponent<UnityEngine.UI.Image>();
            starImageProgress.fillAmount = stars - fillingStarsCount;
        }

        private void ChildWindowOpened()
        {
            // A child window hides the car choice and blocks this screen's input until
            // ChildWindowClosed runs.
            PlayChooseCar.Execute(false);
            window.interactable = false;
        }

        private void ChildWindowClosed()
        {
            window.interactable = true;
        }

        private void ClearRewardTimers()
        {
            _rewardTimers.Clear();
        }

        public override void Dispose()
        {
            // Timers are cleared before the base dispose runs.
            ClearRewardTimers();
            base.Dispose();
        }

        /// <summary>
        /// The shop opens automatically only when levels are locked, reward levels exist, and every
        /// reward level has a nonzero reward time. Otherwise PlayChooseCar is raised at once. In
        /// the shop case it is raised only after the shop closes.
        /// </summary>
        private void PromoShop()
        {
            var unlockedRewardLevelCount = true;

            if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels &&
                Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Count > 0)
            {
                for (int i = 0; i < _currentBuilders.ObjectBuilders.Length; i++)
                {
                    if (!Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Contains(i))
                        continue;

                    ObjectBuilder objectBuilder = _currentBuilders.ObjectBuilders[i];
                    var levelData = Singleton<GameApp>.Instance.GameSave.GetLevelData(objectBuilder.Level.Name);
                    // The first reward level found with no reward time ends the scan and cancels
                    // the automatic shop.
                    if (levelData.LastRewardTime != 0) continue;
                    unlockedRewardLevelCount = false;
                    break;
                }
            }
            else
            {
                unlockedRewardLevelCount = false;
            }

            if (unlockedRewardLevelCount)
            {
                GameApp.MessageInterface.Analytics.ShopOpened.Call(new GameApp.MessageInterface.Analytics.ShopOpened(
                    GameApp.MessageInterface.Analytics.ShopOpened.SourceEnum.ShopAuto));
                GameApp.MessageInterface.GUI.ShowShop.Call(new GameApp.MessageInterface.GUI.ShowShop(
                    GameApp.MessageInterface.GUI.ShowShop.Configuration.WithoutAd, ChildWindowOpened, () =>
                    {
                        ChildWindowClosed();
                        PlayChooseCar.Execute(true);
                    }));
            }
            else
            {
                PlayChooseCar.Execute(true);
            }
        }

        private void PromoRate()
        {
            // Because && binds tighter than ||, the method returns early when the rating was
            // denied, when levels are locked and the last level was free, or when there are no
            // reward levels.
            if (Singleton<GameApp>.Instance.UserPermission.RateDenied ||
                !Singleton<GameApp>.Instance.GameSave.UnlockLevels &&
                Singleton<GameApp>.Instance.GameInternal.LastLevelIsFree ||
                Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Count == 0)
                return;

            var localGameSetting = SettingDB.Instance["GameGlobalSetting"];
            var needPromoPlayTime = localGameSetting.GetParamterValue<float>("PromoNeedPlayTime");

            if (Singleton<GameApp>.Instance.PromoParameters.PlayTime >= needPromoPlayTime)
            {
                var needPromoLevelPlay =
                    localGameSetting.GetParamterValue<int>("PromoNeedLevelPlay");
                int levelIndex = 0;

                // Counts the levels played since the last reset. The prompt appears only once both
                // this count and the accumulated play time reach their settings.
                for (int i = 0; i < Singleton<GameApp>.Instance.GameSave.LevelStates.Count; i++)
                {
                    var levelData = Singleton<GameApp>.Instance.GameSave.LevelStates[i];
                    if (levelData.WasPlaying)
                        levelIndex++;
                }

                if (levelIndex >= needPromoLevelPlay)
                {
                    GameApp.MessageInterface.Analytics.RateOpened.Call(
                        new GameApp.MessageInterface.Analytics.RateOpened(
                            GameApp.MessageInterface.Analytics.RateOpened.SourceEnum.Auto));
                    GameApp.MessageInterface.GUI.ShowRate.Call(new GameApp.MessageInterface.GUI.ShowRate(result =>
                    {
                        // The answer is stored as RateDenied, so a true result also makes every
                        // later call return early.
                        Singleton<GameApp>.Instance.UserPermission.RateDenied = result;
                        Singleton<GameApp>.Instance.UserPermission.Save();

                        if (result)
                        {
                            GameApp.MessageInterface.GUI.ShowShareInviteWindow.Call(
                                new GameApp.MessageInterface.GUI.ShowShareInviteWindow(
                                    ChildWindowOpened, ChildWindowClosed));
                        }
                    }, ChildWindowOpened, () =>
                    {
                        // Closing the prompt clears the played flags and PlayTime, so both
                        // thresholds must be reached again before the next prompt.
                        for (int i = 0; i < Singleton<GameApp>.Instance.GameSave.LevelStates.Count; i++)
                        {
                            var levelData = Singleton<GameApp>.Instance.GameSave.LevelStates[i];
                            levelData.WasPlaying = false;
                        }

                        Singleton<GameApp>.Instance.PromoParameters.PlayTime = 0;
                        Singleton<GameApp>.Instance.PromoParameters.Save();
                        ChildWindowClosed();
                    }));
                }
            }
        }
    }
}
