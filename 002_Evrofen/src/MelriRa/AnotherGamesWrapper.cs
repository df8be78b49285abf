/*
 * Fetches a JSON list of other games, with titles, image and store links, from a URL held in
 * settings, and keeps the last seen list version in persisted storage. Initialize loads or creates
 * that stored state. GetAnotherGames sends the request with game, platform and language query
 * values. When the version in the response differs from the stored one, it saves the new version
 * and clears the cached image of every listed game, then passes the game list to the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Evrofen;

namespace MelriRa
{
    public class AnotherGamesWrapper : IAnotherGames
    {
        /// <summary>
        /// Persisted state holding only the last seen catalog version; -1 means nothing has been
        /// seen yet, so the first downloaded version that differs from it triggers a cache clear.
        /// </summary>
        [GameDataStorage.StorageIdentifier("AnotherGame", false)]
        private class AnotherGameStateStorage : GameDataStorage.Storage<AnotherGameStateStorage>
        {
            public int Version = -1;
        }
        
        [Serializable]
        public class AnotherGameData
        {
            public string UID;
            public string Title;
            public string ImageUrl;
            public string StoreUrl;
            public string StoreID;
            public AnotherGameStatusType Status;
        }
        
        [Serializable]
        public class AnotherGamesData
        {
            public int Version;
            public List<AnotherGameData> Games;
        }
        
        public enum AnotherGameStatusType
        {
            None = 0,
            Free,
            New,
            Sale,
            Soon
        }
        
        private AnotherGameStateStorage _currentAnotherGameState;
        
        public AnotherGamesWrapper()
        {

        }

        public void Initialize()
        {
            // Runs once: an already loaded state ends later calls here. When storage has nothing
            // saved, a fresh state with Version -1 is created and saved at once.
            if (_currentAnotherGameState != null) return;
            
            _currentAnotherGameState = Singleton<GameDataStorage>.Instance.Load<AnotherGameStateStorage>();
            if (_currentAnotherGameState == null)
            {
                _currentAnotherGameState = new AnotherGameStateStorage();
                _currentAnotherGameState.Save();
            }
        }

        public int GetStoredVersion()
        {
            // Lazily initializes, so callers need not call Initialize first.
            if (_currentAnotherGameState == null) Initialize();
            
            return _currentAnotherGameState.Version;
        }

        public void GetAnotherGames(Action<object> result)
        {
            // AnotherGamesCatalog is the request URL; AnotherGamesImages is a format string that,
            // filled with a game's ImageUrl, gives the key of that image's cached texture.
            var anotherGamesUrl = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("AnotherGamesCatalog");
            var anotherGamesImages = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<string>("AnotherGamesImages");
            
            var queryStr = new Dictionary<string, string>();

            const string platform = "android";

            queryStr.Add("game", "ru.melrira.leo.build1");
            queryStr.Add("platform", platform);

            // Maps the numeric language setting to a code for the request; ids 0 to 7 are listed
            // and any other id falls back to en.
            switch (Singleton<GameApp>.Instance.GameSetting.LanguageId)
            {
                case 0:
                    queryStr.Add("lang", "en");
                    break;
                case 1:
                    queryStr.Add("lang", "ru");
                    break;
                case 2:
                    queryStr.Add("lang", "sp");
                    break;
                case 3:
                    queryStr.Add("lang", "gr");
                    break;
                case 4:
                    queryStr.Add("lang", "it");
                    break;
                case 5:
                    queryStr.Add("lang", "fr");
                    break;
                case 6:
                    queryStr.Add("lang", "pt");
                    break;
                case 7:
                    queryStr.Add("lang", "tr");
                    break;
                default:
                    queryStr.Add("lang", "en");
                    break;

            }
            Singleton<ExternalResourceManager>.Instance.GetJsonByUrl<AnotherGamesData>(anotherGamesUrl, queryStr, (anotherGameStorage, isCached) =>
                {
                    // A failed or empty response is passed on as null. The callback reads
                    // _currentAnotherGameState directly, so Initialize or GetStoredVersion must
                    // have run before this request completes.
                    if (anotherGameStorage != null)
                    {
                        // On a version change, the cached textures of all listed games are cleared
                        // so they load again; with an unchanged version, cached images are kept.
                        if (_currentAnotherGameState.Version != anotherGameStorage.Version)
                        {
                            _currentAnotherGameState.Version = anotherGameStorage.Version;
                            _currentAnotherGameState.Save();
                            
                            foreach (var game in anotherGameStorage.Games)
                            {
                                Singleton<ExternalResourceManager>.Instance.ClearRawTextureCache(StringExt.Fmt(anotherGamesImages, game.ImageUrl));
                            }
                        }

                        result.Invoke(anotherGameStorage.Games);
                    }
                    else
                    {
                        result.Invoke(null);
                    }
                },
                TaskManager.TaskPriorityEnum.Default);
        }
    }
}
