/*
 * Keeps named settings behind a single shared Instance. The constructor initializes each entry of
 * Settings and indexes it by name before registering the instance. When Load fires, it forces a
 * remote settings refresh, asks each RemoteSetting to update its parameters, then fires Loaded.
 */
using System.Collections.Generic;

using Evrofen;
using DorvoRix;

using UnityEngine;

namespace MelriRa
{
    [ElementDefinition("Setting DB", "_MelriRa/Common", "settings data base")]
    public class SettingDB : SingletonElement<SettingDB>
    {
        public VSObject[] Settings;
        public INPUT_POINT Load = new INPUT_POINT();
        public OUTPUT_POINT Loaded = new OUTPUT_POINT();
        private Dictionary<string, Setting> _settings = new Dictionary<string, Setting>();

        public Setting this[string index]
        {
            get
            {
                // An unknown name is logged and gives null instead of throwing.
                if (_settings.ContainsKey(index))
                    return _settings[index];
                Debug.Log("[Setting DB]: setting name not finded [{0}]".Fmt(index));
                return null;
            }
        }

        public override void Constructor()
        {
            for (int i = 0; i < Settings.Length; i++)
            {
                Setting setting = Settings[i].Get<Setting>();
                setting.Initialization();
                // Dictionary.Add throws on a repeated name, so every setting needs a distinct
                // name.
                _settings.Add(setting.name, setting);
            }

            Load.Handler = LoadHandler;

            // Instance is set only in base.Constructor, after all settings are indexed, so
            // SettingDB.Instance is null until then.
            base.Constructor();
        }

        void LoadHandler()
        {
            RemoteSettings.ForceUpdate();

            for (int i = 0; i < Settings.Length; i++)
            {
                Setting setting = Settings[i].Get<Setting>();
                // Only RemoteSetting entries are refreshed; all other settings keep the values
                // they got at initialization.
                if (setting is RemoteSetting)
                {
                    RemoteSetting rSetting = (setting as RemoteSetting);
                    rSetting.UpdateParameter();
                }
            }

            Loaded.Execute();
        }
    }
}
