/*
 * Selects and applies the game's language at startup and on request. A language id below the count
 * of the built-in LocalizationData languages uses that built-in data; any other id downloads a
 * language asset bundle. PrepareHandler reads the bundle URL template and the JSON list of
 * external languages from SettingDB and loads the built-in data. It then subscribes to the global
 * events, settles the stored language id (picking one from the system language when none is
 * stored) and calls ChangeLanguageTo. The event handlers and the download path share
 * _defaultLocalization, the id-to-URL map and _loadFromCache, which Prepare sets up.
 */
using Evrofen;
using Evrofen.Localization;
using DorvoRix;
using System;
using System.Collections.Generic;
using static MelriRa.TaskManager;
using UnityEngine;

namespace MelriRa
{
    /// <summary>
    /// Prepare and Update are the entry points wired in Constructor; the element subscribes itself
    /// to GlobalEvent only when Prepare gets past its early return, and Dispose removes that
    /// subscription.
    /// </summary>
    [ElementDefinition(Name = "Games Localization", Path = "_MelriRa/Common/Localization", Tooltip = "games localization")]
    public class GamesLocalization : Element, IDisposable
    {
        /// <summary>
        /// Event asking to switch to the given language id; OnSetLanguage routes it through
        /// ChangeLanguageTo, so built-in and external ids are both accepted.
        /// </summary>
        public class SetLanguage : GlobalEvent.BaseEvent<SetLanguage>
        {
            public SetLanguage(int languageId)
            {
                LanguageId = languageId;
            }

            public int LanguageId { get; private set; }
        }

        /// <summary>
        /// Event whose handler removes the cached bundle for the given id's URL; it does not change
        /// the current language.
        /// </summary>
        public class DeleteLanguage : GlobalEvent.BaseEvent<DeleteLanguage>
        {
            public DeleteLanguage(int languageId)
            {
                LanguageId = languageId;
            }

            public int LanguageId { get; private set; }
        }

        /// <summary>
        /// Broadcast when an external language bundle could not be obtained, carrying the id that
        /// was requested.
        /// </summary>
        public class ErrorDownloadLanguage : GlobalEvent.BaseEvent<ErrorDownloadLanguage>
        {
            public ErrorDownloadLanguage(int languageId)
            {
                LanguageId = languageId;
            }

            public int LanguageId { get; private set; }
        }

        /// <summary>
        /// Request answered synchronously: OnGetLanguagesState builds the state list and calls
        /// Feedback before returning.
        /// </summary>
        public class GetLanguagesState : GlobalEvent.BaseEvent<GetLanguagesState>
        {
            public GetLanguagesState(Action<List<LanguageState>> feedback)
            {
                Feedback = feedback;
            }

            public Action<List<LanguageState>> Feedback {get; private set;}
        }

        /// <summary>
        /// State of one language: built-in entries are default and cached, external entries are
        /// cached only if their bundle is in the raw cache, and IsSoon marks ids with no external
        /// URL.
        /// </summary>
        public class LanguageState
        {
            public bool IsDefault;
            public bool IsChached;
            public bool IsSoon;
        }

        /// <summary>
        /// Maps a set of system languages to one localization id, used by auto-detection in
        /// PrepareHandler.
        /// </summary>
        [Serializable]
        public class LocalizationRule
        {
            public int LocalizationId;
            public List<SystemLanguage> Languages;
        }

        public INPUT_POINT Prepare = new INPUT_POINT();

        public INPUT_POINT Update = new INPUT_POINT();

        /// <summary>
        /// Holder of the built-in LocalizationData; its Languages count splits ids into built-in
        /// (below the count) and external (at or above it).
        /// </summary>
        public VSObject DefaultLocalization;
        
        /// <summary>
        /// When set, Constructor clears the GameLocalization singleton before the input handlers
        /// are wired.
        /// </summary>
        [ViewInDiagram]
        public bool ClearAtStart = false;

        /// <summary>
        /// Only takes effect when the stored language id is negative, meaning no language has been
        /// chosen yet.
        /// </summary>
        [ViewInDiagram]
        public bool AutoDetectLanguage = true;
        
        public List<LocalizationRule> LocalizationRules = new List<LocalizationRule>();

        LocalizationData _defaultLocalization;
        /// <summary>
        /// Template passed to StringExt.Fmt together with a platform string and a language's URL
        /// part to build a bundle URL.
        /// </summary>
        string _externalLangugeBundleUrl = string.Empty;
        /// <summary>
        /// Language id to bundle URL part; rebuilt from the settings JSON each time
        /// UpdateExternalLanguageUrls runs.
        /// </summary>
        Dictionary<int, string> _externalLanguagesUrls = new Dictionary<int, string>();
        /// <summary>
        /// Passed as the cache flag of the first bundle download; set from AppLaunched in Prepare
        /// and cleared in the download callback.
        /// </summary>
        bool _loadFromCache;

        public override void Constructor()
        {
            if (ClearAtStart)
            {
                Singleton<GameLocalization>.Instance.Clear();
            }
            
            Prepare.Handler = PrepareHandler;

            Update.Handler = UpdateHandler;
        }

        /// <summary>
        /// Unlike Prepare, this reads both setting groups without null checks; an empty Languages
        /// value leaves the current map unchanged.
        /// </summary>
        void UpdateHandler()
        {
            _externalLangugeBundleUrl = SingletonElement<SettingDB>.Instance["ExternalResourcesSetting"].GetParamterValue<string>("AssetBundleUrl");

            string languagesFromSetting = SingletonElement<SettingDB>.Instance["GameGlobalSetting"].GetParamterValue<string>("Languages");

            if (!string.IsNullOrEmpty(languagesFromSetting))
            {
                UpdateExternalLanguageUrls(languagesFromSetting);
            }
        }

        void PrepareHandler()
        {
            Debug.Log("[Games Localization]: Start Prepare");

            // Copies AppLaunched into the cache flag used by the first external download after
            // Prepare.
            _loadFromCache = Singleton<GameApp>.Instance.GameInternal.AppLaunched;

            string languagesFromSetting = string.Empty;

            // Each setting group is null-checked, so missing settings leave the URL template and
            // the languages string empty.
            if (SingletonElement<SettingDB>.Instance != null)
            {
                Setting externalResourcesSetting = SingletonElement<SettingDB>.Instance["ExternalResourcesSetting"];
                if (externalResourcesSetting != null)
                {
                    _externalLangugeBundleUrl = SingletonElement<SettingDB>.Instance["ExternalResourcesSetting"].GetParamterValue<string>("AssetBundleUrl");
                }

                Setting gameGlobalSetting = SingletonElement<SettingDB>.Instance["GameGlobalSetting"];
                if (gameGlobalSetting != null)
                {
                    languagesFromSetting = SingletonElement<SettingDB>.Instance["GameGlobalSetting"].GetParamterValue<string>("Languages");
                }
            }

            _defaultLocalization = DefaultLocalization.Get<LocalizationData>();

            // With no external list and no built-in data there is nothing to select, so Prepare
            // returns before subscribing to events or applying a language.
            if (!string.IsNullOrEmpty(languagesFromSetting))
            {
                UpdateExternalLanguageUrls(languagesFromSetting);
            }
            else
            {
                if (_defaultLocalization == null)
                {
                    Debug.LogWarning("[GamesLocalizaion]: languages not set");
                    return;
                }
            }

            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);

            if (AutoDetectLanguage && Singleton<GameApp>.Instance.GameSetting.LanguageId < 0)
            {
                // Takes the first rule whose Languages contain the system language, so rule order
                // decides when several rules match.
                LocalizationRule rule = LocalizationRules.Find(data => data.Languages.Contains(Application.systemLanguage));

                if (rule != null)
                {
                    // Without built-in data the detected id is selected directly and loaded as an
                    // external language.
                    if (_defaultLocalization == null || rule.LocalizationId < _defaultLocalization.Languages.Count)
                    {
                        Singleton<GameApp>.Instance.GameSetting.LanguageId = rule.LocalizationId;

                        if (_externalLanguagesUrls.ContainsKey(rule.LocalizationId))
                        {
                            // The detected id is stored and also has an external URL, so it is
                            // flagged for download.
                            Singleton<GameApp>.Instance.GameInternal.LanguageNeedDownload = true;
                        }
                    }
                    else
                    {
                        // A detected id beyond the built-in languages is not applied yet: a
                        // download is flagged and id 0 is stored. For example, with 3 built-in
                        // languages and a rule id of 5, the setting becomes 0.
                        Singleton<GameApp>.Instance.GameInternal.LanguageNeedDownload = true;
                        Singleton<GameApp>.Instance.GameSetting.LanguageId = 0; 
                    }
                }
                else
                {
                    Debug.LogWarningFormat("[GamesLocalizaion]: not found rule for [{0}]", Application.systemLanguage);

                    // No rule matched, so built-in language 0 is used.
                    Singleton<GameApp>.Instance.GameSetting.LanguageId = 0;
                }

                // Persists whichever id the branch above chose, so auto-detection runs only while
                // the stored id stays negative.
                Singleton<GameApp>.Instance.GameSetting.Save();
            }
            else if(Singleton<GameApp>.Instance.GameSetting.LanguageId < 0 ||
                    Singleton<GameApp>.Instance.GameInternal.LanguageNeedDownload && (_defaultLocalization == null || Singleton<GameApp>.Instance.GameSetting.LanguageId >= _defaultLocalization.Languages.Count))
            {
                // Reached when the id is still negative, or when a download is pending for an id
                // the built-in data does not cover. For example, stored id 4, 3 built-in languages
                // and LanguageNeedDownload set give 0, so startup shows a language without waiting
                // for a download.
                Singleton<GameApp>.Instance.GameSetting.LanguageId = 0;
                Singleton<GameApp>.Instance.GameSetting.Save();
            }

            // Applies the stored setting after all the adjustments above.
            ChangeLanguageTo(Singleton<GameApp>.Instance.GameSetting.LanguageId);

            Debug.Log("[Games Localization]: End Prepare");
        }

        /// <summary>
        /// Built-in ids set the built-in tags and that language entry; every other id, and any id
        /// when there is no built-in data, goes to SetExternalLanguage.
        /// </summary>
        void ChangeLanguageTo(int languageId)
        {
            if (_defaultLocalization != null && languageId < _defaultLocalization.Languages.Count)
            {
                Singleton<GameLocalization>.Instance.SetLocalizationTags(_defaultLocalization.Tags);

                Singleton<GameLocalization>.Instance.SetLanguage(_defaultLocalization.Languages[languageId]);
            }
            else
            {
                SetExternalLanguage(languageId);
            }
        }

        void SetExternalLanguage(int languageId)
        {
            // Empty for ids that have no entry in the external URL map.
            string completeLanguageBundleUrl = GetCompleteLanguageBundleUrl(languageId);

            // Reports the Language stage to launch progress before the download starts.
            GameApp.MessageInterface.LaunchProgress.Call(new GameApp.MessageInterface.LaunchProgress(GameApp.MessageInterface.LaunchProgress.StageTypeEnum.Language));

            Singleton<ExternalResourceManager>.Instance.GetAssetBundleByUrl(completeLanguageBundleUrl, _loadFromCache, languageBundle =>
            {
                // Cleared on the first callback, so later language switches in the same session
                // never pass true as the cache flag.
                _loadFromCache = false;

                if (languageBundle != null)
                {
                    // Loading LocalizationData from the bundle is asynchronous, so it runs as a
                    // coroutine task.
                    TaskManager.Task.Create(WaitForAssetBundleRequest(languageBundle), TaskPriorityEnum.Default).Start();
                }
                else
                {
                    // While AppLaunched is false a failed download falls back to id 0, which is
                    // built-in if built-in data exists and otherwise another external attempt.
                    // Once launched, the current language is kept, and in both cases the failure
                    // is broadcast.
                    if (!Singleton<GameApp>.Instance.GameInternal.AppLaunched)
                    {
                        ChangeLanguageTo(0);
                    }

                    ErrorDownloadLanguage.Call(new ErrorDownloadLanguage(languageId));
                }
            }, TaskPriorityEnum.Default);
        }

        /// <summary>
        /// Loads all LocalizationData assets from the bundle and applies the first asset's tags and
        /// its first language. It then unloads the bundle with false, so the assets already loaded
        /// stay usable.
        /// </summary>
        System.Collections.IEnumerator WaitForAssetBundleRequest(AssetBundle languageBundle)
        {
            AssetBundleRequest request = languageBundle.LoadAllAssetsAsync<LocalizationData>();
            yield return request;

            LocalizationData loc = request.allAssets[0] as LocalizationData;

            Singleton<GameLocalization>.Instance.SetLocalizationTags(loc.Tags);

            Singleton<GameLocalization>.Instance.SetLanguage(loc.Languages[0]);

            languageBundle.Unload(false);
        }

        [GlobalEvent.HandlerEvent]
        void OnSetLanguage(SetLanguage ev)
        {
            ChangeLanguageTo(ev.LanguageId);
        }

        [GlobalEvent.HandlerEvent]
        void OnDeleteLanguage(DeleteLanguage ev)
        {
            // Builds the same URL the download used, so the matching raw cache entry is removed.
            string completeLanguageBundlerUrl = GetCompleteLanguageBundleUrl(ev.LanguageId);

            Singleton<ExternalResourceManager>.Instance.ClearRawAssetBundleCache(completeLanguageBundlerUrl);
        }

        /// <summary>
        /// Parses the JSON with JsonUtility and replaces the whole map. For example,
        /// {"ExternalLanguages":[{"Id":3,"Url":"de"}]} gives {3: "de"}, and a repeated Id makes
        /// Dictionary.Add throw.
        /// </summary>
        void UpdateExternalLanguageUrls(string languagesJson)
        {
            ExternalLanguagesStorage languageStorage = JsonUtility.FromJson<ExternalLanguagesStorage>(languagesJson);

            _externalLanguagesUrls.Clear();

            for (int i = 0; i < languageStorage.ExternalLanguages.Length; i++)
            {
                var externalLanguage = languageStorage.ExternalLanguages[i];
                _externalLanguagesUrls.Add(externalLanguage.Id, externalLanguage.Url);
            }
        }

        [GlobalEvent.HandlerEvent]
        void OnGetLanguagesState(GetLanguagesState ev)
        {
            // Builds one state per LocalizationRules entry, taking the list index i as the
            // language id.
            List<LanguageState> states = new List<LanguageState>();

            for (int i = 0; i < LocalizationRules.Count; i++)
            {
                LanguageState state = new LanguageState();

                var rule = LocalizationRules[i];

                if (_defaultLocalization != null && i < _defaultLocalization.Languages.Count)
                {
                    state.IsDefault = true;
                    state.IsChached = true;
                    state.IsSoon = false;
                }
                else
                {
                    string languageBundleUrl = GetCompleteLanguageBundleUrl(i);

                    state.IsDefault = false;
                    // An empty URL skips the cache lookup and reports not cached.
                    state.IsChached = !string.IsNullOrEmpty(languageBundleUrl) && Singleton<ExternalResourceManager>.Instance.RawAssetBundleIsCached(languageBundleUrl);
                    // True when the map has no URL for index i.
                    state.IsSoon = _externalLanguagesUrls.ContainsKey(i) == false;
                }

                states.Add(state);
            }

            ev.Feedback(states);
        }

        /// <summary>
        /// Only ids present in the map get a URL; the platform string given to the template is
        /// always "Android".
        /// </summary>
        string GetCompleteLanguageBundleUrl(int languageId)
        {
            if (_externalLanguagesUrls.ContainsKey(languageId))
            {
                string languageUrl = _externalLanguagesUrls[languageId];

                string platformStr = "Android";

                return StringExt.Fmt(_externalLangugeBundleUrl, platformStr, languageUrl);
            }

            return string.Empty;
        }

        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }

        /// <summary>
        /// Field names here must match the keys in the Languages JSON, because JsonUtility maps by
        /// field name.
        /// </summary>
        [Serializable]
        class ExternalLanguageData
        {
            public int Id;
            public string Url;
        }

        [Serializable]
        class ExternalLanguagesStorage
        {
            public ExternalLanguageData[] ExternalLanguages;
        }
    }
}
