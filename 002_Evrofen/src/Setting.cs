/*
 * A ScriptableObject holding named, typed parameters whose defaults are stored as strings in the
 * asset and parsed into a dictionary by Initialization. GetParamterValue reads that dictionary, so
 * Initialization must run first. Subclasses override both methods to change where values come
 * from. SettingAssetUpdated carries an asset name and is marked as needing a handler.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SQLite4Unity3d;
using static DorvoRix.GlobalEvent;
using Evrofen;

[System.Serializable]
public class Setting: ScriptableObject
{
    [System.Serializable]
    public class ParameterData
    {
        public string Name;
        public ParameterTypeEnum ParameterType;
        public string DefaultValue;
    }

    public enum ParameterTypeEnum
    {
        Float,
        Int, 
        String,
        Bool
    }


    [ParameterEvent(Requirement = HandlerRequirementType.Obligatory)]
    public class SettingAssetUpdated : BaseEvent<SettingAssetUpdated>
    {
        public SettingAssetUpdated(string name) 
        {
            SettingAssetName = name;
        }

        public string SettingAssetName { get; private set;}
    }

    public ParameterData[] Parameters;
    /// <summary>
    /// Keyed by parameter name, holding boxed float, int, string or bool. Unity does not serialize
    /// dictionaries, so this is rebuilt at runtime and not kept in the asset.
    /// </summary>
    protected Dictionary<string, object> settingParameters = new Dictionary<string, object>();

    public virtual void Initialization()
    {
        if (settingParameters.Count == Parameters.Length)
        {
            return;
        }

        for (int i = 0; i < Parameters.Length; i++)
        {
            ParameterData data = Parameters[i];
            object value = null;
            switch(data.ParameterType)
            {
                case ParameterTypeEnum.Float:
                    float valueFloat;
                    // Invariant culture with thousands separators allowed, so "1,000.5" reads as
                    // 1000.5; anything unparseable becomes 0.
                    if (!float.TryParse(data.DefaultValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out valueFloat))
                    {
                        valueFloat = 0f;
                    }
                    value = valueFloat;
                break;
                case ParameterTypeEnum.Int:
                    int valueInt;
                    if (!int.TryParse(data.DefaultValue, out valueInt))
                    {
                        valueInt = 0;
                    }
                    value = valueInt;
                break;
                case ParameterTypeEnum.String:
                    value = data.DefaultValue;
                break;
                case ParameterTypeEnum.Bool:
                    bool valueBool;
                    if (!bool.TryParse(data.DefaultValue, out valueBool))
                    {
                        valueBool = false;
                    }
                    value = valueBool;
                break;
            }
            settingParameters.Add(data.Name, value);
        }
    }

    /// <summary>
    /// The cast is an unboxing, so T must match the stored type exactly; reading an Int parameter
    /// as float throws InvalidCastException. A missing name is logged and returns default(T).
    /// </summary>
    public virtual T GetParamterValue<T>(string name)
    {
        if (settingParameters.ContainsKey(name))
        {
            return (T)settingParameters[name];
        }
        Debug.Log("[Setting]: name not finded [{0}]".Fmt(name));
        return default(T);
    }
}
