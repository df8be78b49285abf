/*
 * Decides whether to show a rate prompt or an automatic shop window at one of three screen places,
 * and shows it by raising GUI events that carry the caller's opened and closed callbacks. It
 * returns true only when something was shown. The rate checks read play time, played levels and
 * launch counts from GameApp's PromoParameters and GameSave, and the first-time check resets that
 * progress whenever it passes. The shop check gets the level builders through a GetBuildersSet
 * event and relies on its callback running before Call returns.
 */
using Evrofen;
using static DorvoRix.GlobalEvent;
using UnityEngine;
using System;

namespace MelriRa
{
    public class PromoControllerWrapper: IPromoController
    {
        public enum PromoPlaceTypeEnum
        {
            MainScreen,
            LevelsScreenAfterGame,
            LevelsScreenAfterMain
        }

        public void Initialize()
        {
        }


        public bool ShowIfPossible(params object[] parameters)
        {
            // Parameters are expected as place, opened callback, closed callback, in that order. A
            // first value that is not this enum throws on the cast, and non-Action callbacks
            // become null.
            PromoPlaceTypeEnum place = (PromoPlaceTypeEnum)parameters[0];
            Action opened = parameters[1] as Action;
            Action closed = parameters[2] as Action;

            Debug.LogFormat("[Promo]: Place = {0}, RateWasShow = {1}, Unlock = {2}, RateDenied = {3}", place, Singleton<GameApp>.Instance.PromoParameters.RateWasShow, Singleton<GameApp>.Instance.GameSave.UnlockLevels, Singleton<GameApp>.Instance.UserPermission.RateDenied);

            Action showMenuRate = delegate {
                BaseEvent<GameApp.MessageInterface.Analytics.RateOpened>.Call(new GameApp.MessageInterface.Analytics.RateOpened(GameApp.MessageInterface.Analytics.RateOpened.SourceEnum.Auto));

                // The dialog's result is stored as RateDenied, and a true result also opens the
                // share invite window with the same callbacks. LastLaunchValue is set to the
                // current launch count so the second-time check counts its period from this
                // showing.
                BaseEvent<GameApp.MessageInterface.GUI.ShowRate>.Call(new GameApp.MessageInterface.GUI.ShowRate((result) => {
                    Singleton<GameApp>.Instance.PromoParameters.LastLaunchValue = Singleton<GameApp>.Instance.PromoParameters.LaunchCount;
                    Singleton<GameApp>.Instance.PromoParameters.RateWasShow = true;
                    Singleton<GameApp>.Instance.PromoParameters.Save();

                    Singleton<GameApp>.Instance.UserPermission.RateDenied = result;
                    Singleton<GameApp>.Instance.UserPermission.Save();

                    if (result)
                    {
                        BaseEvent<GameApp.MessageInterface.GUI.ShowShareInviteWindow>.Call(new GameApp.MessageInterface.GUI.ShowShareInviteWindow(opened, closed));
                    }
                }, opened, closed));
            };

            Action showMenuShop = delegate{
                BaseEvent<GameApp.MessageInterface.Analytics.ShopOpened>.Call(new GameApp.MessageInterface.Analytics.ShopOpened(GameApp.MessageInterface.Analytics.ShopOpened.SourceEnum.ShopAuto));
                BaseEvent<GameApp.MessageInterface.GUI.ShowShop>.Call(new GameApp.MessageInterface.GUI.ShowShop(GameApp.MessageInterface.GUI.ShowShop.Configuration.WithoutAd, opened, closed));
            };

            switch (place)
            {
                case PromoPlaceTypeEnum.MainScreen:
                    if (!Singleton<GameApp>.Instance.UserPermission.RateDenied)
                    {
                        // && binds tighter than ||, so the first showing needs no reward levels
                        // and the first-time check, and later showings need only the launch
                        // period. CheckConditionForFirstTime runs only when the tests before it
                        // pass, which matters because it resets progress when it succeeds.
                        if (!Singleton<GameApp>.Instance.PromoParameters.RateWasShow && Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Count == 0 && CheckConditionForFirstTime() ||
                            Singleton<GameApp>.Instance.PromoParameters.RateWasShow && CheckConditionForSecondTime())
                        {
                            showMenuRate();
                            return true;
                        }
                    }
                    break;
                case PromoPlaceTypeEnum.LevelsScreenAfterGame:
                    // After a game the prompt can appear only before its first showing, only when
                    // reward levels exist, and only if levels are unlocked or the last level was
                    // not free.
                    if (!Singleton<GameApp>.Instance.UserPermission.RateDenied && !Singleton<GameApp>.Instance.PromoParameters.RateWasShow)
                    {
                        if (Singleton<GameApp>.Instance.GameSave.UnlockLevels || !Singleton<GameApp>.Instance.GameInternal.LastLevelIsFree)
                        {
                            if (Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Count > 0 && CheckConditionForFirstTime())
                            {
                                showMenuRate();
                                return true;
                            }
                        }
                    }
                    break;
                case PromoPlaceTypeEnum.LevelsScreenAfterMain:
                    // This place shows the shop and ignores every rate state.
                    if (CheckShopCondition())
                    {
                        showMenuShop();
                        return true;
                    }
                    break;
            }

            return false;
        }
        /// <summary>
        /// Requires PlayTime of at least PromoNeedPlayTime, then a count of levels with WasPlaying
        /// set. With no reward levels the target is every free level, otherwise PromoNeedLevelPlay.
        /// Example: no reward levels, 5 free levels, 5 played entries gives true, after which
        /// WasPlaying is assigned false on each entry and PlayTime is zeroed and saved, so the
        /// count starts over.
        /// </summary>
        bool CheckConditionForFirstTime()
        {

            Setting setting = SettingDB.Instance["GameGlobalSetting"];
            float PromoNeedPlayTime = setting.GetParamterValue<float>("PromoNeedPlayTime");

            if (Singleton<GameApp>.Instance.PromoParameters.PlayTime >= PromoNeedPlayTime)
            {
                GameApp.MonetizationConfigStorage monriot = Singleton<GameApp>.Instance.MonetizationConfig;

                int needPlayLevelPool = monriot.RewardLevels.Count == 0 ? monriot.FreeLevels.Count : setting.GetParamterValue<int>("PromoNeedLevelPlay");

                int current = 0;
                for (int i = 0; i < Singleton<GameApp>.Instance.GameSave.LevelStates.Count; i++)
                {
                    GameApp.GameSaveStorage.LevelData levels = Singleton<GameApp>.Instance.GameSave.LevelStates[i];
                    if (levels.WasPlaying)
                    {
                        current++;
                    }
                }

                bool result = current >= needPlayLevelPool;
                if (result)
                {
                    for (int i = 0; i < Singleton<GameApp>.Instance.GameSave.LevelStates.Count; i++)
                    {
                        GameApp.GameSaveStorage.LevelData levels = Singleton<GameApp>.Instance.GameSave.LevelStates[i];
                        levels.WasPlaying = false;
                    }

                    Singleton<GameApp>.Instance.PromoParameters.PlayTime = 0f;
                    Singleton<GameApp>.Instance.PromoParameters.Save();
                }
                return result;
            }

            return false;
        }

        bool CheckConditionForSecondTime()
        {
            Setting setting = SettingDB.Instance["GameGlobalSetting"];
            int PromoLaunchPeriod = setting.GetParamterValue<int>("PromoLaunchPeriod");

            // This is an equality test, not at least. With LastLaunchValue 3 and a period of 5 the
            // prompt can appear only during launch 8, and not at launch 9 or later.
            return Singleton<GameApp>.Instance.PromoParameters.LaunchCount - Singleton<GameApp>.Instance.PromoParameters.LastLaunchValue == PromoLaunchPeriod;
        }

        /// <summary>
        /// True only when levels are locked, reward levels exist, and every builder whose index is
        /// listed in RewardLevels has a nonzero LastRewardTime. Reward indices beyond the builder
        /// array are never visited, so if none fall inside it the result stays true.
        /// </summary>
        bool CheckShopCondition()
        {
            bool result = true;
            ObjectBuilderSet currentBuilders = null;


            BaseEvent<CommonController.MessageInterface.GetBuildersSet>.Call(new CommonController.MessageInterface.GetBuildersSet(delegate (ObjectBuilderSet set) {
                currentBuilders = set;
            }));

            if (!Singleton<GameApp>.Instance.GameSave.UnlockLevels && Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Count > 0)
            {
                for (int i = 0; i < currentBuilders.ObjectBuilders.Length; i++)
                {
                    if (!Singleton<GameApp>.Instance.MonetizationConfig.RewardLevels.Contains(i))
                        continue;

                    ObjectBuilder builder = currentBuilders.ObjectBuilders[i];
                    GameApp.GameSaveStorage.LevelData data = Singleton<GameApp>.Instance.GameSave.GetLevelData(builder.Level.Name);

                    if (data.LastRewardTime == 0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}
