using System;
using System.IO;
using Evrofen.Localization;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The game's assets as the Unity project would ship them: the Setting assets and the localization data read from
    /// the data files in 002_Evrofen/data (Unity's JsonUtility form of each asset), and blank placeholders for art,
    /// sound and fonts.
    /// </summary>
    public static class GameAssets
    {
        private const string DataFolderName = "002_Evrofen/data";

        private static string _dataFolder;

        /// <summary>
        /// The data folder: the first 002_Evrofen/data found walking up from the program's folder, so it is found from
        /// the Player's and from the tests' bin folders alike.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                if (_dataFolder == null)
                {
                    for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    {
                        var candidate = Path.Combine(dir.FullName, DataFolderName);
                        if (Directory.Exists(candidate))
                        {
                            _dataFolder = candidate;
                            break;
                        }
                    }
                    if (_dataFolder == null)
                    {
                        throw new DirectoryNotFoundException(DataFolderName + " not found above " + AppContext.BaseDirectory);
                    }
                }
                return _dataFolder;
            }
        }

        /// <summary>Settings that the game refreshes from Unity's remote settings (SettingDB's Load, GamesLocalization's Update).</summary>
        private static readonly string[] RemoteSettingNames = { "GameGlobalSetting", "ExternalResourcesSetting", "ABTestSetting" };

        /// <summary>The Setting asset of that name, from Settings/&lt;assetName&gt;.json; a RemoteSetting for the remote ones.</summary>
        public static Setting LoadSetting(string assetName)
        {
            var setting = Array.IndexOf(RemoteSettingNames, assetName) >= 0 ? ScriptableObject.CreateInstance<RemoteSetting>() : ScriptableObject.CreateInstance<Setting>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(DataFolder, "Settings", assetName + ".json")), setting);
            setting.name = assetName;
            return setting;
        }

        /// <summary>
        /// The built-in localization data, one language per LanguageId; Image and Texture resources get blank art.
        /// </summary>
        public static LocalizationData LoadLocalization()
        {
            var data = ScriptableObject.CreateInstance<LocalizationData>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(DataFolder, "Localization", "LocalizationData.json")), data);
            data.name = "LocalizationData";
            foreach (var tag in data.Tags)
            {
                foreach (var language in data.Languages)
                {
                    foreach (var resource in language.Resources)
                    {
                        if (resource.Tag != tag.Name)
                        {
                            continue;
                        }
                        if (tag.ResourceType == LocalizationResourceType.Image)
                        {
                            resource.SpriteData = BlankSprite(tag.Name);
                        }
                        else if (tag.ResourceType == LocalizationResourceType.Texture)
                        {
                            resource.TextureData = BlankTexture(tag.Name);
                        }
                    }
                }
            }
            return data;
        }

        public static Sprite BlankSprite(string name)
        {
            var sprite = Sprite.Create(BlankTexture(name), new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        public static Texture2D BlankTexture(string name)
        {
            return new Texture2D(4, 4) { name = name };
        }

        public static AudioClip BlankClip(string name, float seconds)
        {
            const int frequency = 44100;
            return AudioClip.Create(name, Mathf.RoundToInt(seconds * frequency), 1, frequency, false);
        }

        public static Font BlankFont(string name)
        {
            return new Font { name = name };
        }
    }
}
