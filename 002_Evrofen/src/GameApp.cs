/*
 * Holds the application's saved storages, its unsaved run-time state, the platform service
 * wrappers and a nested catalogue of GlobalEvent types. Each storage getter loads its record from
 * GameDataStorage on first access, falls back to a fresh default instance and caches the result in
 * a field, so every caller then shares and changes the same object. Service getters build their
 * concrete wrapper on first access. Only PromoController and IoC set themselves up further. The
 * events carry their data in read-only properties set by constructors, and request-style events
 * return answers through callback actions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorvoRix;
using Evrofen;
using MelriRa;
using UnityEngine;

/// <summary>
/// Application root: the saved state (kept through GameDataStorage), the run-time state, the
/// platform services and the catalogue of application events.
/// </summary>
public class GameApp : Singleton<GameApp>
{
    ////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Unity quality level index, lowest first.
    /// </summary>
    public enum QualityLevelEnum
    {
        Low,
        Medium,
        High
    }

    /// <summary>
    /// Privacy rules of the user's country: GDPR for the EU, COPPA for the listed child-privacy
    /// countries, OTHER for the rest, UNDEFINED until detected.
    /// </summary>
    public enum ContryTypeEnum
    {
        /// <summary>
        /// UNDEFINED has the value 0, so a field of this type that is never assigned reads as
        /// UNDEFINED.
        /// </summary>
        UNDEFINED,
        GDPR,
        COPPA,
        OTHER,
        /// <summary>
        /// EXCEPT_THE_COPPA has the same value as GDPR, so a comparison with either name matches
        /// the same stored value and the two can never be told apart at run time.
        /// </summary>
        EXCEPT_THE_COPPA = GDPR
    }

    ////////////////////////////////////////////////////////////////////////////////

    [Serializable]
    [GameDataStorage.StorageIdentifier("GameSave", false)]
    public class GameSaveStorage : GameDataStorage.Storage<GameSaveStorage>
    {
        /// <summary>
        /// Progress of one level, found by its name.
        /// </summary>
        [Serializable]
        public class LevelData
        {
            /// <summary>
            /// Name is the key that GetLevelData matches with an ordinal, case-sensitive
            /// comparison, so "Level1" and "level1" are separate entries.
            /// </summary>
            public string Name;

            /// <summary>
            /// Progress fraction 0..1; each third is one star.
            /// </summary>
            public float Stars;

            public bool IntroWasShowed;

            public bool WasPlaying;

            /// <summary>
            /// DateTime.ToBinary() of the last reward; 0 when no cooldown runs.
            /// </summary>
            public long LastRewardTime;
        }

        /// <summary>
        /// All tutorial flags start false, so a save created by the default fallback has none of
        /// them set.
        /// </summary>
        public bool TutorialWasShowed;

        public bool SpecialTutorialWasShowed;

        public bool ActionTutorialWasShowed;

        public bool InteractiveTutorialWasShowed;

        /// <summary>
        /// Set when every level was bought.
        /// </summary>
        public bool UnlockLevels;

        /// <summary>
        /// The list is created empty so that GetLevelData can search and add on a fresh instance
        /// without a null check.
        /// </summary>
        public List<LevelData> LevelStates = new List<LevelData>();

        /// <summary>
        /// A level without data gets a new entry, so the caller's changes are kept by Save.
        /// </summary>
        public LevelData GetLevelData(string levelName)
        {
            // Find scans the list in order and returns the first match, so if two entries share a
            // name, only the earlier one is ever returned. string.Compare treats two nulls as
            // equal, so a null levelName finds an entry whose Name is null.
            LevelData levelData = LevelStates.Find(data => string.Compare(data.Name, levelName, StringComparison.Ordinal) == 0);
            if (levelData == null)
            {
                // Even a plain lookup of an unknown level grows LevelStates by one entry with
                // default progress: Stars 0, both flags false and LastRewardTime 0.
                levelData = new LevelData { Name = levelName };
                LevelStates.Add(levelData);
            }
            return levelData;
        }
    }

    [Serializable]
    [GameDataStorage.StorageIdentifier("GameSetting", false)]
    public class GameSettingStorage : GameDataStorage.Storage<GameSettingStorage>
    {
        /// <summary>
        /// These initializers are the defaults a new install gets, because Load falls back to new
        /// T() when no record exists: music and sound on.
        /// </summary>
        public bool Music = true;

        public bool Sound = true;

        /// <summary>
        /// One of LanguageId; negative until a language is chosen.
        /// </summary>
        public int LanguageId = -1;

        /// <summary>
        /// A fresh settings instance starts at the highest quality level.
        /// </summary>
        public QualityLevelEnum Quality = QualityLevelEnum.High;
    }

    [Serializable]
    [GameDataStorage.StorageIdentifier("UserPermission", false)]
    public class UserPermissionStorage : GameDataStorage.Storage<UserPermissionStorage>
    {
        /// <summary>
        /// On a fresh instance the country is UNDEFINED and both request flags below are true, so
        /// detection and the GDPR request are both still pending.
        /// </summary>
        public ContryTypeEnum Country = ContryTypeEnum.UNDEFINED;

        /// <summary>
        /// Cleared once the country was detected.
        /// </summary>
        public bool ContryDetectActive = true;

        /// <summary>
        /// Cleared once the user answered the GDPR request.
        /// </summary>
        public bool GDPRRequestActive = true;

        public bool GDPRAccept;

        public bool GlobalDisablingDataCollection;

        public bool RateDenied;

        public bool DontShowQualityInfo;

        public bool DontShowVoiceInfo;

        public bool DontAskUseMobile;

        public bool CanUseMobile;
    }

    [Serializable]
    [GameDataStorage.StorageIdentifier("PromoParameters", false)]
    public class PromoParametersStorage : GameDataStorage.Storage<PromoParametersStorage>
    {
        public int LaunchCount;

        public int LastLaunchValue;

        /// <summary>
        /// Play time in seconds since the last promotion.
        /// </summary>
        public float PlayTime;

        public bool RateWasShow;
    }

    [Serializable]
    [GameDataStorage.StorageIdentifier("ABTestParameter", false)]
    public class ABTestParameterStorage : GameDataStorage.Storage<ABTestParameterStorage>
    {
        /// <summary>
        /// Negative until the user is put in a group.
        /// </summary>
        public int UserGroupId = -1;
    }

    [Serializable]
    [GameDataStorage.StorageIdentifier("MonetizationConfig", false)]
    public class MonetizationConfigStorage : GameDataStorage.Storage<MonetizationConfigStorage>
    {
        /// <summary>
        /// Ads are off and all three level lists are empty until a saved record says otherwise.
        /// </summary>
        public bool UseAds;

        /// <summary>
        /// Level card indexes by how the level is opened.
        /// </summary>
        public List<int> FreeLevels = new List<int>();

        /// <summary>
        /// Holds level card indexes in the same form as FreeLevels. Nothing in this class stops an
        /// index from appearing in more than one list.
        /// </summary>
        public List<int> RewardLevels = new List<int>();

        public List<int> PaidLevels = new List<int>();
    }

    /// <summary>
    /// State of the running application, not saved.
    /// </summary>
    public class GameInternalState
    {
        public bool AppLaunched;

        public bool RequiredPermit;

        public bool RepeatGDPRRequest;

        public bool LanguageNeedDownload;

        public string CurrentLevelName;

        public Sprite CurrentLevelPreview;

        public bool LastLevelIsFree;

        public int LastLevelsScrollPage;

        public bool NeedOpenLevelScreen;

        public bool QualityInfoShowed;

        public bool VoiceInfoShowed;
    }

    /// <summary>
    /// Feature switches (the debug console turns them off) and the connection state.
    /// </summary>
    public class StatusesState
    {
        /// <summary>
        /// Every switch starts true on each launch. Nothing in this class turns one off.
        /// </summary>
        public bool UseAds = true;

        public bool UseAnalytics = true;

        public bool UsePush = true;

        public bool UseParentalControl = true;

        public bool UseRate = true;

        public bool UsePromo = true;

        public bool UseIAP = true;

        public bool UseAnotherGames = true;

        /// <summary>
        /// Follows the "UseEncryption" setting that GameDataStorage decrypts by.
        /// </summary>
        public bool UseEncryption
        {
            // The value is read from SettingDB on every access rather than cached, so a change to
            // that setting shows up at once.
            get { return SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<bool>("UseEncryption"); }
        }

        /// <summary>
        /// True when the last connection check found mobile data or WiFi.
        /// </summary>
        public bool InternetAvailable
        {
            get
            {
                // Only Mobile and WiFi count as connected; every other NetworkType value makes
                // InternetAvailable false.
                Network.NetworkTypeEnum networkType = Singleton<Network>.Instance.NetworkType;
                return networkType == Network.NetworkTypeEnum.Mobile || networkType == Network.NetworkTypeEnum.WiFi;
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////////

    private GameSaveStorage _gameSave;
    /// <summary>
    /// Each storage field stays null until its getter first runs. From then on it holds that loaded
    /// or default instance for the life of the GameApp.
    /// </summary>
    private GameSettingStorage _gameSetting;
    private UserPermissionStorage _userPermission;
    private PromoParametersStorage _promoParameters;
    private ABTestParameterStorage _abTestParameter;
    private MonetizationConfigStorage _monetizationConfig;

    /// <summary>
    /// Each service field stays null until its getter first builds the wrapper. After that the same
    /// wrapper is returned on every access.
    /// </summary>
    private IAdsWrapper _adsWrapper;
    private IAnalyticsWrapper _analyticsWrapper;
    private IPushWrapper _externalPushWrapper;
    private INativeWrapper _nativeWrapper;
    private IIAPWrapper _iapWrapper;
    private IIAPDefferedPurchaseHandler _iapDefferedPurchase;
    private IAnotherGames _anotherGames;
    private IPromoController _promoController;
    private IParentalControl _parentalControl;
    private IoCContainer _ioc;

    /// <summary>
    /// Only the two unsaved state objects are built eagerly. Building GameApp reads no storage and
    /// constructs no service wrapper.
    /// </summary>
    public GameApp()
    {
        GameInternal = new GameInternalState();
        Statuses = new StatusesState();
    }

    /// <summary>
    /// Saved storages are read on first use; a missing record gives the defaults.
    /// </summary>
    private static T Load<T>() where T : class, new()
    {
        // When GameDataStorage has no record and returns null, new T() supplies the
        // field-initializer defaults. For example, GameSettingStorage comes back with Music and
        // Sound true and LanguageId -1. Because of the fallback the result is never null, so each
        // getter caches on its first call.
        return Singleton<GameDataStorage>.Instance.Load<T>() ?? new T();
    }

    public GameSaveStorage GameSave
    {
        // The assignment inside ?? runs only while the field is null, so Load runs once and later
        // reads return the cached object whose changes callers rely on.
        get { return _gameSave ?? (_gameSave = Load<GameSaveStorage>()); }
    }

    public GameSettingStorage GameSetting
    {
        get { return _gameSetting ?? (_gameSetting = Load<GameSettingStorage>()); }
    }

    public UserPermissionStorage UserPermission
    {
        get { return _userPermission ?? (_userPermission = Load<UserPermissionStorage>()); }
    }

    public PromoParametersStorage PromoParameters
    {
        get { return _promoParameters ?? (_promoParameters = Load<PromoParametersStorage>()); }
    }

    public ABTestParameterStorage ABTestParameter
    {
        get { return _abTestParameter ?? (_abTestParameter = Load<ABTestParameterStorage>()); }
    }

    public MonetizationConfigStorage MonetizationConfig
    {
        get { return _monetizationConfig ?? (_monetizationConfig = Load<MonetizationConfigStorage>()); }
    }

    /// <summary>
    /// Set only in the constructor, so the same instance lasts for the whole run.
    /// </summary>
    public GameInternalState GameInternal { get; private set; }

    public StatusesState Statuses { get; private set; }

    /// <summary>
    /// Services are created on first use; the callers initialize them with their settings.
    /// </summary>
    public IAdsWrapper AdsWrapper
    {
        // Only the wrapper is built here. Initializing it with settings is left to the callers.
        get { return _adsWrapper ?? (_adsWrapper = new AppodealAdsWrapper()); }
    }

    public IAnalyticsWrapper AnalyticsWrapper
    {
        get { return _analyticsWrapper ?? (_analyticsWrapper = new MultipleAnalyticsWrapper()); }
    }

    public IPushWrapper ExternalPushWrapper
    {
        get { return _externalPushWrapper ?? (_externalPushWrapper = new OneSignalWrapper()); }
    }

    public INativeWrapper NativeWrapper
    {
        get { return _nativeWrapper ?? (_nativeWrapper = new MelriRa.NativeWrapper()); }
    }

    public IIAPWrapper IAPWrapper
    {
        get { return _iapWrapper ?? (_iapWrapper = new UnityIAPWrapper()); }
    }

    public IIAPDefferedPurchaseHandler IAPDefferedPurchase
    {
        get { return _iapDefferedPurchase ?? (_iapDefferedPurchase = new ShopController.IAPDefferedPurchaseHandler()); }
    }

    public IAnotherGames AnotherGames
    {
        get { return _anotherGames ?? (_anotherGames = new AnotherGamesWrapper()); }
    }

    /// <summary>
    /// Nothing else initializes the promotion controller, so it is initialized here.
    /// </summary>
    public IPromoController PromoController
    {
        get
        {
            // The null check means the controller is built and initialized only on the first
            // access. Initialize runs before the instance is returned, so no caller sees an
            // uninitialized controller.
            if (_promoController == null)
            {
                _promoController = new PromoControllerWrapper();
                _promoController.Initialize();
            }
            return _promoController;
        }
    }

    public IParentalControl ParentalControl
    {
        get { return _parentalControl ?? (_parentalControl = new ParentalControlWrapper()); }
    }

    /// <summary>
    /// Receipts are checked on the device (LocalValidator).
    /// </summary>
    public IoCContainer IoC
    {
        get
        {
            if (_ioc == null)
            {
                _ioc = new IoCContainer();
                // The binding is registered only when the container is first created. Any other
                // service has to be registered by callers after that first access.
                _ioc.Register<IIAPValidator, LocalValidator>();
            }
            return _ioc;
        }
    }

    ////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Only imported by name.
    /// </summary>
    public static class Localize
    {
    }

    /// <summary>
    /// Application events.
    /// </summary>
    public static class MessageInterface
    {
        public sealed class Launch : GlobalEvent.BaseEvent<Launch>
        {
        }

        public sealed class LaunchProgress : GlobalEvent.BaseEvent<LaunchProgress>
        {
            /// <summary>
            /// Other covers every launch stage besides the language and ads steps.
            /// </summary>
            public enum StageTypeEnum
            {
                Language,
                Ads,
                Other
            }

            /// <summary>
            /// The stage is fixed at construction, so a new event is raised for each stage reached.
            /// </summary>
            public LaunchProgress(StageTypeEnum stageType)
            {
                StageType = stageType;
            }

            public StageTypeEnum StageType { get; private set; }
        }

        /// <summary>
        /// Escape or the Android back button.
        /// </summary>
        public sealed class HardwareBack : GlobalEvent.BaseEvent<HardwareBack>
        {
        }

        /// <summary>
        /// Asks whether mobile data may be used; the answer goes to Result.
        /// </summary>
        public sealed class UseMobileRequest : GlobalEvent.BaseEvent<UseMobileRequest>
        {
            public UseMobileRequest(Action<bool> result)
            {
                Result = result;
            }

            /// <summary>
            /// The event holds no answer of its own. The requester learns the result only when a
            /// handler invokes this callback.
            /// </summary>
            public Action<bool> Result { get; private set; }
        }

        public static class Setting
        {
            /// <summary>
            /// These events carry no value, so whoever handles them has to read the new state from
            /// somewhere else.
            /// </summary>
            public sealed class MusicStateChanged : GlobalEvent.BaseEvent<MusicStateChanged>
            {
            }

            public sealed class SoundStateChanged : GlobalEvent.BaseEvent<SoundStateChanged>
            {
            }
        }

        /// <summary>
        /// Window requests. Opened and Closed are called when the window has opened and closed.
        /// </summary>
        public static class GUI
        {
            /// <summary>
            /// T is the concrete event type itself, passed on to GlobalEvent.BaseEvent so that each
            /// window event is its own event type.
            /// </summary>
            public abstract class WindowEvent<T> : GlobalEvent.BaseEvent<T>
            {
                /// <summary>
                /// This constructor leaves Opened and Closed null, so a handler cannot assume
                /// either callback is set.
                /// </summary>
                protected WindowEvent()
                {
                }

                protected WindowEvent(Action opened, Action closed)
                {
                    Opened = opened;
                    Closed = closed;
                }

                public Action Opened { get; private set; }

                public Action Closed { get; private set; }
            }

            public sealed class ShowAlert : WindowEvent<ShowAlert>
            {
                /// <summary>
                /// Information is the text the alert shows. Both window callbacks are passed on
                /// unchanged.
                /// </summary>
                public ShowAlert(string information, Action opened, Action closed) : base(opened, closed)
                {
                    Information = information;
                }

                public string Information { get; private set; }
            }

            public sealed class ShowAnotherGames : WindowEvent<ShowAnotherGames>
            {
                public ShowAnotherGames(Action opened, Action closed) : base(opened, closed)
                {
                }
            }

            public sealed class ShowCompleteWindow : WindowEvent<ShowCompleteWindow>
            {
                public ShowCompleteWindow(Action opened, Action closed) : base(opened, closed)
                {
                }
            }

            public sealed class ShowCredits : WindowEvent<ShowCredits>
            {
                public ShowCredits(Action opened, Action closed) : base(opened, closed)
                {
                }
            }

            public sealed class ShowLanguages : WindowEvent<ShowLanguages>
            {
                public ShowLanguages(Action opened, Action closed) : base(opened, closed)
                {
                }
            }

            public sealed class ShowLevelsScreen : WindowEvent<ShowLevelsScreen>
            {
                /// <summary>
                /// ResetLevelsPosition tells the levels screen whether to reset its list position
                /// when it opens.
                /// </summary>
                public ShowLevelsScreen(bool resetLevelsPosition, Action opened, Action closed) : base(opened, closed)
                {
                    ResetLevelsPosition = resetLevelsPosition;
                }

                public bool ResetLevelsPosition { get; private set; }
            }

            public sealed class ShowLoadingScreen : WindowEvent<ShowLoadingScreen>
            {
                public ShowLoadingScreen(Action opened, Action closed) : base(opened, closed)
                {
                }
            }

            public sealed class ShowMainScreen : WindowEvent<ShowMainScreen>
            {
                /// <summary>
                /// This event calls the parameterless base constructor, so its Opened and Closed
                /// are always null.
                /// </summary>
                public ShowMainScreen(bool goToLevelsScreen)
                {
                    GoToLevelsScreen = goToLevelsScreen;
                }

                public bool GoToLevelsScreen { get; private set; }
            }

            public sealed class ShowRate : WindowEvent<ShowRate>
            {
                public ShowRate(Action<bool> result, Action opened, Action closed) : base(opened, closed)
                {
                    Result = result;
                }

                /// <summary>
                /// True when the user rated high.
                /// </summary>
                public Action<bool> Result { get; private set; }
            }

            public sealed class ShowSetting : WindowEvent<ShowSetting>
            {
                public ShowSetting(Action opened, Action closed) : base(opened, closed)
                {
                }
            }

            public sealed class ShowShareInviteWindow : WindowEvent<ShowShareInviteWindow>
            {
                public ShowShareInviteWindow(Action opened, Action closed) : base(opened, closed)
                {
                }
            }

            public sealed class ShowShop : WindowEvent<ShowShop>
            {
                /// <summary>
                /// The configuration tells the shop which variant to show: without an ad offer,
                /// with one, or with ads blocked.
                /// </summary>
                public enum Configuration
                {
                    WithoutAd,
                    WithAd,
                    AdBlocked
                }

                /// <summary>
                /// This overload leaves Result unset, so it is the one to use when the shop is
                /// opened for display only.
                /// </summary>
                public ShowShop(Configuration config, Action opened, Action closed) : base(opened, closed)
                {
                    Config = config;
                }

                public ShowShop(Configuration config, Action<bool> result, Action opened, Action closed) : base(opened, closed)
                {
                    Config = config;
                    Result = result;
                }

                public Configuration Config { get; private set; }

                /// <summary>
                /// True when the level may start (bought or rewarded); null when not asked.
                /// </summary>
                public Action<bool> Result { get; private set; }
            }
        }

        /// <summary>
        /// Events that only analytics handles.
        /// </summary>
        public static class Analytics
        {
            public sealed class ABTest : GlobalEvent.BaseEvent<ABTest>
            {
                /// <summary>
                /// Test and Variant are plain integers passed on to analytics. Nothing here checks
                /// their range.
                /// </summary>
                public ABTest(int test, int variant)
                {
                    Test = test;
                    Variant = variant;
                }

                public int Test { get; private set; }

                public int Variant { get; private set; }
            }

            public sealed class OtherAppSelected : GlobalEvent.BaseEvent<OtherAppSelected>
            {
                /// <summary>
                /// The selected app's id and store address are stored as given for analytics.
                /// </summary>
                public OtherAppSelected(string id, string storeUrl)
                {
                    Id = id;
                    StoreUrl = storeUrl;
                }

                public string Id { get; private set; }

                public string StoreUrl { get; private set; }
            }

            public sealed class AnotherGameOpened : GlobalEvent.BaseEvent<AnotherGameOpened>
            {
                public enum SourceEnum
                {
                    Menu,
                    Settings
                }

                public AnotherGameOpened(SourceEnum source)
                {
                    Source = source;
                }

                public SourceEnum Source { get; private set; }
            }

            public sealed class ShopOpened : GlobalEvent.BaseEvent<ShopOpened>
            {
                public enum SourceEnum
                {
                    ShopPremium,
                    ShopReward,
                    ShopRewardTimer,
                    ShopAuto,
                    ShopMainMenu
                }

                public ShopOpened(SourceEnum source)
                {
                    Source = source;
                }

                public SourceEnum Source { get; private set; }
            }

            public sealed class RateOpened : GlobalEvent.BaseEvent<RateOpened>
            {
                public enum SourceEnum
                {
                    Manual,
                    Auto
                }

                public RateOpened(SourceEnum source)
                {
                    Source = source;
                }

                public SourceEnum Source { get; private set; }
            }

            public sealed class LevelsScreenOpened : GlobalEvent.BaseEvent<LevelsScreenOpened>
            {
                public enum SourceEnum
                {
                    FromMainMenu,
                    FromInteractive
                }

                public LevelsScreenOpened(SourceEnum source)
                {
                    Source = source;
                }

                public SourceEnum Source { get; private set; }
            }

            public sealed class RateCanceled : GlobalEvent.BaseEvent<RateCanceled>
            {
            }

            public sealed class ShareClicked : GlobalEvent.BaseEvent<ShareClicked>
            {
            }

            public sealed class RegisterIAPProduct : GlobalEvent.BaseEvent<RegisterIAPProduct>
            {
            }

            public sealed class GDPRStatus : GlobalEvent.BaseEvent<GDPRStatus>
            {
            }

            public sealed class RateStars : GlobalEvent.BaseEvent<RateStars>
            {
                public RateStars(int stars)
                {
                    Stars = stars;
                }

                public int Stars { get; private set; }
            }

            public sealed class RateSendMessage : GlobalEvent.BaseEvent<RateSendMessage>
            {
                public RateSendMessage(bool state)
                {
                    State = state;
                }

                public bool State { get; private set; }
            }

            public sealed class RewardAvailable : GlobalEvent.BaseEvent<RewardAvailable>
            {
                public RewardAvailable(bool state)
                {
                    State = state;
                }

                public bool State { get; private set; }
            }

            public sealed class QualitySet : GlobalEvent.BaseEvent<QualitySet>
            {
                public QualitySet(QualityLevelEnum quality)
                {
                    Quality = quality;
                }

                public QualityLevelEnum Quality { get; private set; }
            }

            public sealed class PushOpened : GlobalEvent.BaseEvent<PushOpened>
            {
                public PushOpened(Dictionary<string, object> data)
                {
                    Data = data;
                }

                public Dictionary<string, object> Data { get; private set; }
            }

            /// <summary>
            /// Time is the elapsed time in seconds.
            /// </summary>
            public sealed class BuildCompleted : GlobalEvent.BaseEvent<BuildCompleted>
            {
                /// <summary>
                /// The stopwatch is read once, here, so Time is a snapshot: 2500 ms elapsed gives
                /// 2.5, and the stopwatch can keep running without changing it.
                /// </summary>
                public BuildCompleted(Stopwatch time)
                {
                    Time = (float)time.Elapsed.TotalSeconds;
                }

                public float Time { get; private set; }
            }

            public sealed class BuildCanceled : GlobalEvent.BaseEvent<BuildCanceled>
            {
                /// <summary>
                /// Time is read from the stopwatch at construction in the same way. PartName and
                /// Attempts record which part the build stopped on and after how many tries.
                /// </summary>
                public BuildCanceled(Stopwatch time, string partName, int attempts)
                {
                    Time = (float)time.Elapsed.TotalSeconds;
                    PartName = partName;
                    Attempts = attempts;
                }

                public float Time { get; private set; }

                public string PartName { get; private set; }

                public int Attempts { get; private set; }
            }

            public sealed class InteractiveFinished : GlobalEvent.BaseEvent<InteractiveFinished>
            {
                /// <summary>
                /// Time is snapshotted at construction. Objects is the count reported with the
                /// finished interactive.
                /// </summary>
                public InteractiveFinished(Stopwatch time, int objects)
                {
                    Time = (float)time.Elapsed.TotalSeconds;
                    Objects = objects;
                }

                public float Time { get; private set; }

                public int Objects { get; private set; }
            }
        }

        public static class GamePlay
        {
            public sealed class AddScore : GlobalEvent.BaseEvent<AddScore>
            {
            }

            public sealed class LevelComplete : GlobalEvent.BaseEvent<LevelComplete>
            {
            }

            public sealed class IntroComplete : GlobalEvent.BaseEvent<IntroComplete>
            {
            }

            public sealed class InteractiveTutorial : GlobalEvent.BaseEvent<InteractiveTutorial>
            {
            }

            public sealed class BuildTutorialComplete : GlobalEvent.BaseEvent<BuildTutorialComplete>
            {
            }

            /// <summary>
            /// Direction: 1 forward, 0 stop, -1 back.
            /// </summary>
            public sealed class Movemenent : GlobalEvent.BaseEvent<Movemenent>
            {
                /// <summary>
                /// The direction is stored without checking, so values outside -1, 0 and 1 pass
                /// through unchanged.
                /// </summary>
                public Movemenent(int direction)
                {
                    Direction = direction;
                }

                public int Direction { get; private set; }
            }

            /// <summary>
            /// State: true gives the player free driving, false takes it away for an interaction.
            /// </summary>
            public sealed class MovementMode : GlobalEvent.BaseEvent<MovementMode>
            {
                /// <summary>
                /// The mode is passed as a plain flag. Each change of control is a separate event.
                /// </summary>
                public MovementMode(bool state)
                {
                    State = state;
                }

                public bool State { get; private set; }
            }

            public sealed class InteractiveTutorialPhase : GlobalEvent.BaseEvent<InteractiveTutorialPhase>
            {
                /// <summary>
                /// Phase picks the tutorial step and State whether that step starts or ends.
                /// Neither is checked here.
                /// </summary>
                public InteractiveTutorialPhase(int phase, bool state)
                {
                    Phase = phase;
                    State = state;
                }

                public int Phase { get; private set; }

                public bool State { get; private set; }
            }

            /// <summary>
            /// Star is the star index (negative: only the bar is shown), Progress the fraction 0..1.
            /// </summary>
            public sealed class UpdateProgressView : GlobalEvent.BaseEvent<UpdateProgressView>
            {
                /// <summary>
                /// Shows the bar (the build's end raises it so).
                /// </summary>
                public UpdateProgressView()
                {
                    // Progress keeps its default of 0, and Star is -1 so that handlers only show
                    // the bar.
                    Star = -1;
                }

                /// <summary>
                /// For example, UpdateProgressView(1, 0.5f) names star index 1 together with half
                /// progress.
                /// </summary>
                public UpdateProgressView(int star, float progress)
                {
                    Star = star;
                    Progress = progress;
                }

                public int Star { get; private set; }

                public float Progress { get; private set; }
            }

            public sealed class GetProgress : GlobalEvent.BaseEvent<GetProgress>
            {
                /// <summary>
                /// The event holds no progress itself. Whoever answers passes the value to Result.
                /// </summary>
                public GetProgress(Action<float> result)
                {
                    Result = result;
                }

                public Action<float> Result { get; private set; }
            }

            public sealed class GetLevelState : GlobalEvent.BaseEvent<GetLevelState>
            {
                /// <summary>
                /// The answer comes back as a LevelData object through the callback, not as a value
                /// stored on the event.
                /// </summary>
                public GetLevelState(Action<GameSaveStorage.LevelData> result)
                {
                    Result = result;
                }

                public Action<GameSaveStorage.LevelData> Result { get; private set; }
            }

            public static class Context
            {
            }

            public static class Build
            {
                /// <summary>
                /// Each nested Start or Complete is a separate type, so subscribers tell the build,
                /// interactive and intro phases apart by the class that contains the event.
                /// </summary>
                public sealed class Start : GlobalEvent.BaseEvent<Start>
                {
                }

                public sealed class Complete : GlobalEvent.BaseEvent<Complete>
                {
                }

                public sealed class PrefixComplete : GlobalEvent.BaseEvent<PrefixComplete>
                {
                }

                public sealed class TakePart : GlobalEvent.BaseEvent<TakePart>
                {
                }

                public sealed class PlacePart : GlobalEvent.BaseEvent<PlacePart>
                {
                }

                public sealed class RootMoveToPart : GlobalEvent.BaseEvent<RootMoveToPart>
                {
                }

                public sealed class PlayPartNameVoice : GlobalEvent.BaseEvent<PlayPartNameVoice>
                {
                    /// <summary>
                    /// State is forwarded as given to whoever plays or stops the part name voice.
                    /// </summary>
                    public PlayPartNameVoice(bool state)
                    {
                        State = state;
                    }

                    public bool State { get; private set; }
                }
            }

            public static class Interactive
            {
                public sealed class Start : GlobalEvent.BaseEvent<Start>
                {
                }

                public sealed class Activate : GlobalEvent.BaseEvent<Activate>
                {
                }

                public sealed class Run : GlobalEvent.BaseEvent<Run>
                {
                }

                public sealed class Complete : GlobalEvent.BaseEvent<Complete>
                {
                }

                public sealed class PersonageTouch : GlobalEvent.BaseEvent<PersonageTouch>
                {
                    /// <summary>
                    /// The parameterless form leaves IsStarted false.
                    /// </summary>
                    public PersonageTouch()
                    {
                    }

                    /// <summary>
                    /// This form lets the sender say whether the touch interaction has started.
                    /// </summary>
                    public PersonageTouch(bool isStarted)
                    {
                        IsStarted = isStarted;
                    }

                    public bool IsStarted { get; private set; }
                }

                /// <summary>
                /// State: true while the vehicle drives under script control.
                /// </summary>
                public sealed class CutSceneMovement : GlobalEvent.BaseEvent<CutSceneMovement>
                {
                    public CutSceneMovement(bool state)
                    {
                        State = state;
                    }

                    public bool State { get; private set; }
                }
            }

            public static class Intro
            {
                public sealed class Start : GlobalEvent.BaseEvent<Start>
                {
                }

                public sealed class Skipped : GlobalEvent.BaseEvent<Skipped>
                {
                }

                public sealed class BuildObjectInfo : GlobalEvent.BaseEvent<BuildObjectInfo>
                {
                }

                public sealed class BuildObjectInfoComplete : GlobalEvent.BaseEvent<BuildObjectInfoComplete>
                {
                }
            }
        }

        public static class Context
        {
        }

        public static class Boosters
        {
        }

        public static class Popup
        {
        }

        public static class Tutorial
        {
        }

        public static class Localization
        {
            public static class UI
            {
            }
        }
    }
}
