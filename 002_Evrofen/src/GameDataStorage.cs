/*
 * Persists game data objects as JSON, either in an in-memory dictionary or in an SQLite database
 * keyed by a string id. Types marked with StorageIdentifier supply their key and whether they stay
 * runtime-only, so the generic Load and Save overloads find the key by reflection and pass it to
 * the string-keyed versions. Runtime entries shadow the database, because Load checks the
 * dictionary first and opens the database only when the id is absent there. Each database access
 * opens and closes the database around a single read or write, with optional encryption of the
 * JSON text.
 */
using Evrofen;
using MelriRa;
using static MelriRa.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public sealed class GameDataStorage : Singleton<GameDataStorage>
{
    ////////////////////////////////////////////////////////////////////////////////

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class StorageIdentifier : Attribute
    {
        public StorageIdentifier(string id, bool onlyRuntime)
        {
            Id = id;
            OnlyRuntime = onlyRuntime;
        }

        public string Id { get; private set; }
		
		public bool OnlyRuntime { get; private set; }
    }

    ////////////////////////////////////////////////////////////////////////////////

    private const string _gameDataStorageDb = "GameDataStorage.db";

    /// <summary>
    /// Holds objects saved with isRuntimeData true, stored as given without JSON serialization.
    /// </summary>
    private Dictionary<string, object> _runtimeData = new Dictionary<string, object>();

    public T Load<T>(string id) where T : class
    {
        if (!_runtimeData.ContainsKey(id))
        {
            Singleton<SQLiteDB>.Instance.OpenDataBase(_gameDataStorageDb);
            T ret = null;
            string data = Singleton<SQLiteDB>.Instance.ReadData(id);
            // An empty read result is treated as no stored entry, so null is returned without
            // parsing.
            if (data.Length > 0)
            {
                // Whether to decrypt follows the UseEncryption parameter of the GameLocalSetting
                // setting.
                bool enc = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<bool>("UseEncryption");
                if (enc)
                {
                    data = MelriRa.Utils.Security.DecryptString(data);
                }

                try {
                    ret = JsonUtility.FromJson<T>(data);
                }
                catch (Exception)
                {
                    // Unparsable data yields null instead of an exception.
                    return null;
                }
            }
            else
            {
                ret = null;
            }
            Singleton<SQLiteDB>.Instance.CloseDataBase();

            return ret;
        }

        // The cast throws InvalidCastException if an object of another type was stored under this
        // id.
        return (T)_runtimeData[id];
    }

    public T Load<T>() where T : class
    {
        // Inherited attributes count, so a subclass of an annotated type uses its base type's id.
        object[] custAttrs = typeof(T).GetCustomAttributes(typeof(StorageIdentifier), true);
        if (custAttrs.Length > 0)
        {
            StorageIdentifier storageId = (StorageIdentifier)custAttrs[0];
            return Load<T>(storageId.Id);
        }
        Debug.Log("[GameDataStorage.Load]: StorageIdentifier not finded [{0}]".Fmt(typeof(T).Name));
        return null;
    }

    public void Save<T>(T data) where T : class
    {
        object[] custAttrs = typeof(T).GetCustomAttributes(typeof(StorageIdentifier), true);
        if (custAttrs.Length > 0)
        {
            StorageIdentifier storageId = (StorageIdentifier)custAttrs[0];
            Save(storageId.Id, data, storageId.OnlyRuntime);
            return;
        }
        Debug.Log("[GameDataStorage.Save]: StorageIdentifier not finded [{0}]".Fmt(typeof(T).Name));
    }

    public void Save(string id, object data)
    {
        try
        {
            string jsonData = JsonUtility.ToJson(data);
            Singleton<SQLiteDB>.Instance.OpenDataBase(_gameDataStorageDb);
            // Whether to encrypt follows GameApp statuses, not the setting that Load reads.
            if (Singleton<GameApp>.Instance.Statuses.UseEncryption)
            {
                jsonData = MelriRa.Utils.Security.EncryptString(jsonData);
            }
            Singleton<SQLiteDB>.Instance.WriteData(id, jsonData, false);
            Singleton<SQLiteDB>.Instance.CloseDataBase();
        }
        catch (Exception e)
        {
            Debug.Log("[GameDataStorage.Save]: error write to database [{0}, {1}]".Fmt(id, e.Message));
        }
    }
	
	public void Save(string id, object data, bool isRuntimeData)
	{
        if (isRuntimeData)
        {
            // Replacing the value keeps one entry per id, since Add throws on a duplicate key.
            if (_runtimeData.ContainsKey(id))
            {
                _runtimeData[id] = data;
                return;
            }

            _runtimeData.Add(id, data);
            return;
        }

        Save(id, data);
    }

    ////////////////////////////////////////////////////////////////////////////////

    public abstract class Storage<T> where T : class
    {
        protected Storage()
        { }

        public void Save()
        {
            // Passes this instance typed as T, so T's StorageIdentifier chooses the key and
            // whether storage is runtime-only or in the database.
            Singleton<GameDataStorage>.Instance.Save<T>((object)this as T);
        }
    }
}
