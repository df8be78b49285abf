/*
 * A Setting whose values come from Unity's RemoteSettings, with each parameter's declared default
 * used when the remote key is missing. Initialization fills the shared dictionary once.
 * UpdateParameter then reads every key again, passing the stored value as the fallback, so a key
 * missing remotely keeps its last value. The nested events carry either a setting name or nothing.
 */
using UnityEngine;
using System.Globalization;
using SQLite4Unity3d;
using static DorvoRix.GlobalEvent;

public sealed class RemoteSetting: Setting
{

    public override void Initialization()
    {
        // A dictionary already holding one entry per parameter is taken as initialized, so a
        // second call adds nothing.
        if (settingParameters.Count == Parameters.Length)
        {
            return;
        }

        for (int i = 0; i < Parameters.Length; i++)
        {
            ParameterData data = Parameters[i];
            object value = null;
            switch (data.ParameterType)
            {
                case ParameterTypeEnum.Float:
                    float valueFloat;
                    // A default that won't parse becomes 0 here. It is parsed with the invariant
                    // culture's number format before being given to RemoteSettings.
                    if (!float.TryParse(data.DefaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out valueFloat))
                    {
                        valueFloat = 0f;
                    }
                    value = RemoteSettings.GetFloat(data.Name, valueFloat);
                break;
                case ParameterTypeEnum.Int:
                    int valueInt;
                    // Unlike the float case, this parse uses the current culture's integer rules;
                    // a default that won't parse becomes 0.
                    if (!int.TryParse(data.DefaultValue, out valueInt))
                    {
                        valueInt = 0;
                    }
                    value = RemoteSettings.GetInt(data.Name, valueInt);
                break;
                case ParameterTypeEnum.String:
                    value = RemoteSettings.GetString(data.Name, data.DefaultValue);
                break;
                case ParameterTypeEnum.Bool:
                    bool valueBool;
                    if (!bool.TryParse(data.DefaultValue, out valueBool))
                    {
                        valueBool = false;
                    }
                    value = RemoteSettings.GetBool(data.Name, valueBool);
                break;
            }
            // Add throws on a duplicate or null Name, so parameter names must be unique and set.
            settingParameters.Add(data.Name, value);
        }
    }

    /// <summary>
    /// Must run after Initialization. A name missing from the dictionary makes GetParamterValue
    /// return 0, null or false, and that would become the fallback. Example: a stored 2.5 stays 2.5
    /// when the remote has no such key. The indexer assignment adds any missing key instead of
    /// throwing.
    /// </summary>
    public void UpdateParameter()
    {
        for (int i = 0; i < Parameters.Length; i++)
        {
            ParameterData data = Parameters[i];
            switch (data.ParameterType)
            {
                case ParameterTypeEnum.Float:
                    // Stored values are boxed as their declared type, so the unboxing casts here
                    // match.
                    float valueFloat = GetParamterValue<float>(data.Name);
                    settingParameters[data.Name] = RemoteSettings.GetFloat(data.Name, valueFloat);
                    break;
                case ParameterTypeEnum.Int:
                    int valueInt = GetParamterValue<int>(data.Name);
                    settingParameters[data.Name] = RemoteSettings.GetInt(data.Name, valueInt);
                    break;
                case ParameterTypeEnum.String:
                    string valueString = GetParamterValue<string>(data.Name);
                    settingParameters[data.Name] = RemoteSettings.GetString(data.Name, valueString);
                    break;
                case ParameterTypeEnum.Bool:
                    bool valueBool = GetParamterValue<bool>(data.Name);
                    settingParameters[data.Name] = RemoteSettings.GetBool(data.Name, valueBool);
                    break;
            }
        }
    }

    /// <summary>
    /// Carries the name of an updated remote setting for the event system.
    /// </summary>
    public class RemoteSettingUpdated : BaseEvent<RemoteSettingUpdated>
    {
        public RemoteSettingUpdated(string name) 
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class RemoteSettingInitialized : BaseEvent<RemoteSettingInitialized>
    {
        public RemoteSettingInitialized() {}
    }
}
