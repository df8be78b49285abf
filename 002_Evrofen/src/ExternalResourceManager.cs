/*
 * Downloads text, textures and asset bundles, either by a registered id (resolved to a URL through
 * the "ExternalResourcesSetting" settings) or by a URL directly, and keeps copies in the cache
 * folder to fall back on when a download returns nothing. The public Get methods wrap the internal
 * loaders with start, progress and stop callbacks that raise the LoadingExternalResource event;
 * GetPack merges several ids into one progress figure. Before downloading, a loader asks Network
 * for the content length and compares it with free disk space, raising NotEnoughDiskSpace when it
 * doesn't fit. Id-based calls do nothing until Initialization has run. Cached text is compared by
 * MD5 to decide whether to rewrite it, and asset bundles are versioned by a hash read from a
 * ".manifest" file fetched beside the bundle.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using Evrofen;
using DorvoRix;
using MelriRa;
using static MelriRa.Utils;
using Path = MelriRa.Utils.Path;
using simpleDiskWrapper = SimpleDiskUtils.DiskUtils;

public class ExternalResourceManager : Singleton<ExternalResourceManager>
{
	#region types

	/// <summary>
	/// Chooses the loader and the cache form for a registered id: a ".text" file, a ".texture"
	/// file, or Unity's Caching for bundles.
	/// </summary>
	public enum ResourceEnumType
	{
		Text,
		Texture,
		AssetBundle
	}
	/// <summary>
	/// The constructor used sets the phase: none means start (progress 0), a bool means finished
	/// (progress 1), a float means a running fraction.
	/// </summary>
	public class LoadingExternalResource : GlobalEvent.BaseEvent<LoadingExternalResource>
	{
		public LoadingExternalResource()
		{
			IsStart = true;
			IsDone = false;
			Progress = 0f;
		}
		/// <summary>
		/// Progress is 1 even when false is passed; only IsDone carries the flag.
		/// </summary>
		public LoadingExternalResource(bool isDone)
		{
			IsStart = false;
			IsDone = isDone;
			Progress = 1f;
		}
		public LoadingExternalResource(float progress)
		{
			IsDone = false;
			IsStart = false;
			Progress = progress;
		}

		public bool IsStart { get; private set; }
		public bool IsDone { get; private set; }
		public float Progress { get; private set; }
	}
	/// <summary>
	/// Carries the id, the loaded object and whether it came from the disk cache.
	/// </summary>
	public class ResourcesLoaded : GlobalEvent.BaseEvent<ResourcesLoaded>
	{	
		public ResourcesLoaded(string id, object data, bool fromCache)
		{
			Id = id;
			Data = data;
			FromCache = fromCache;
		}

		public string Id { get; private set; }
		public object Data { get; private set; }
		public bool FromCache { get; private set; }
	}
	
	/// <summary>
	/// Raised with no data when a download's length exceeds the free disk space.
	/// </summary>
	public class NotEnoughDiskSpace : GlobalEvent.BaseEvent<NotEnoughDiskSpace>
	{
	}
	#endregion
	
	#region full initialization

	/// <summary>
	/// Maps each registered id to its info; the type checks, GetPack and the cache-clearing methods
	/// all look ids up here.
	/// </summary>
	private Dictionary<string, ExternalResourcesInfo.ExternalResourceInfo> _resources;
	public bool IsInitialized => _isInitialized;

	/// <summary>
	/// Returns at once if already initialized, so a new list is ignored until Clear is called.
	/// </summary>
	public void Initialization(ExternalResourcesInfo resources)
	{
		if (IsInitialized)
			return;

		// The dictionary is created only for a non-empty list, so with an empty list _resources
		// stays null and any lookup by id throws a NullReferenceException.
		if (resources.Resources.Length > 0)
		{
			_resources = new Dictionary<string, ExternalResourcesInfo.ExternalResourceInfo>();
			foreach (var resource in resources.Resources)
			{
				// Dictionary.Add throws ArgumentException on a duplicate id, which stops
				// initialization before _isInitialized is set.
				_resources.Add(resource.Id, resource);
			}
		}

		Initialization();
	}

	/// <summary>
	/// Creating the cache folder must come first: Caching.AddCache needs an existing directory. The
	/// new cache becomes the one Unity writes to, and ClearAllCachedVersions works against it.
	/// </summary>
	public void Initialization()
	{
		if (IsInitialized)
			return;

		Path.CheckExistPath(Path.Cache);
		Cache cache = Caching.AddCache(Path.Cache);
		Caching.currentCacheForWriting = cache;
		// This timeout is passed to every Network request made by the loaders.
		_downloadingTimeout = SingletonElement<SettingDB>.Instance["GameLocalSetting"].GetParamterValue<int>("DownloadingTimeout");
		_isInitialized = true;
	}

	/// <summary>
	/// Raises one start event for the whole pack; the per-item loaders get a null start, so they
	/// add none. An id missing from _resources gets no request and never calls localStop, so the
	/// counter then never reaches ids.Count and the finished event is not raised. Asset bundle
	/// results always report false for the cached flag.
	/// </summary>
	public void GetPack(List<string> ids, Action<string, object, bool> result)
	{
		if (!IsInitialized)
			return;
		
		GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		
		// Overall progress is the sum of per-item progress divided by the item count, e.g. three
		// items reporting 0.5, 1 and 0 give 0.5. Each item reports its running progress, so only
		// its increase since its last report is added.
		float commonProgress = ids.Count;
		// Running sum of item progress; divided by commonProgress on every report.
		float currentProgress = 0.0f;
		int completeCounter = 0;
		
		Action<float> localProgress = progress =>
		{
			currentProgress += progress;
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(currentProgress / commonProgress));
		};
		
		// Counts items that have called stop; the finished event fires when the count equals the
		// number of ids.
		Action localStop = () =>
		{
			completeCounter++;
			if (completeCounter == ids.Count)
				GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		};

		foreach (var id in ids)
		{
			float itemProgress = 0f;
			// itemProgress is declared inside the loop, so each item's closure keeps its own copy.
			// An item reporting 0.3 and then 0.8 adds 0.3 and then 0.5, for 0.8 in total.
			Action<float> localItemProgress = progress =>
			{
				localProgress(progress - itemProgress);
				itemProgress = progress;
			};
			if (_resources.ContainsKey(id))
			{
				var resource = _resources[id];
				switch (resource.ResourceType)
				{
					case ResourceEnumType.Text:
						GetTextInternal(id, null, localItemProgress, localStop, (value, isCached) =>
						{
							result.Invoke(id, value, isCached);
						});
						break;
					case ResourceEnumType.Texture:
						GetTextureInternal(id, null, localItemProgress, localStop, (value, isCached) =>
						{
							result.Invoke(id, value, isCached);
						});
						break;
					case ResourceEnumType.AssetBundle:
						GetAssetBundleInternal(id, null, localItemProgress, localStop, value =>
						{
							result.Invoke(id, value, false);
						});
						break;
				}
			}
		}
	}

	/// <summary>
	/// Maps the loader's start, progress and stop onto the global LoadingExternalResource event;
	/// the same pattern is repeated by the other public Get methods.
	/// </summary>
	public void GetTexture(string id, Action<Texture2D, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetTextureInternal(id, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		}, progress =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(progress));
		}, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		}, result, taskPriority);
	}
	
	/// <summary>
	/// Checks the disk cache before any network use; on a hit it returns the cached image with
	/// isCached true and raises no loading events. A URL ending in "/my-pic.png" gives the name "my
	/// pic" and the file "my pic.texture".
	/// </summary>
	public void GetTextureByUrl(string url, Action<Texture2D, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		string fileName = GetFileNameFromUrl(url).Replace('-',' ');

		string rawTexture = GetRawTextureFromCache(fileName);
		if (!string.IsNullOrEmpty(rawTexture))
		{
			byte[] bytes = File.ReadAllBytes(rawTexture);
			Texture2D tex = new Texture2D(1, 1);
			// LoadImage resizes the 1x1 placeholder to the image size; the true argument marks the
			// texture non-readable after upload.
			tex.LoadImage(bytes, true);
			result.Invoke(tex, true);
			return;
		}
		
		GetTextureByUrlInternal(url, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		}, progress =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(progress));
		}, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		}, result, taskPriority);
	}
	
	public void GetText(string id, Action<string, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetTextInternal(id, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		}, progress =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(progress));
		}, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		}, result, taskPriority);
	}
	
	/// <summary>
	/// Unlike the texture overload, this always goes to the network; the cached text is used only
	/// when the response is empty.
	/// </summary>
	public void GetTextByUrl(string url, Action<string, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetTextByUrlInternal(url, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		}, progress =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(progress));
		}, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		}, result, taskPriority);
	}
	
	/// <summary>
	/// The parameters are sent with the request, but the cache file name still comes from the URL
	/// alone.
	/// </summary>
	public void GetTextByUrl(string url, Dictionary<string, string> parameters, Action<string, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetTextByUrlInternal(url, parameters, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		}, progress =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(progress));
		}, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		}, result, taskPriority);
	}

	public void GetAssetBundle(string id, Action<AssetBundle> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetAssetBundleInternal(id, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		}, progress =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(progress));
		}, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		}, result, taskPriority);
	}
	
	/// <summary>
	/// With fromCache true and a manifest stored for this bundle, the cached version is loaded
	/// without fetching a new manifest.
	/// </summary>
	public void GetAssetBundleByUrl(string url, bool fromCache, Action<AssetBundle> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetAssetBundleByUrlInternal(url, fromCache, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call();
		}, progress =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(progress));
		}, () =>
		{
			GlobalEvent.BaseEvent<LoadingExternalResource>.Call(new LoadingExternalResource(true));
		}, result, taskPriority);
	}

	/// <summary>
	/// The text is parsed with Unity's JsonUtility, so T must be a type JsonUtility can fill;
	/// isCached is passed through unchanged.
	/// </summary>
	public void GetJson<T>(string id, Action<T, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetText(id, (value, isCached) =>
		{
			result.Invoke(JsonUtility.FromJson<T>(value), isCached);
		}, taskPriority);
	}
	
	public void GetJsonByUrl<T>(string url, Action<T, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetTextByUrl(url, (value, isCached) =>
		{
			result.Invoke(JsonUtility.FromJson<T>(value), isCached);
		}, taskPriority);
	}
	
	public void GetJsonByUrl<T>(string url, Dictionary<string, string> parameters, Action<T, bool> result, TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		GetTextByUrl(url, parameters, (value,  isCached) =>
		{
			result.Invoke(JsonUtility.FromJson<T>(value), isCached);
		}, taskPriority);
	}

	/// <summary>
	/// The id must be registered, as the indexer throws KeyNotFoundException otherwise. The id
	/// itself is used as the cache file name and as the Caching bundle name.
	/// </summary>
	public void ClearResourceCache(string id)
	{
		ExternalResourcesInfo.ExternalResourceInfo resource = _resources[id];
		switch (resource.ResourceType)
		{
			case ResourceEnumType.Text:
				{
					string path = System.IO.Path.Combine(Path.Cache, $"{id}.text");
					if (File.Exists(path))
						File.Delete(path);
				}
				break;
			case ResourceEnumType.Texture:
				{
					string path = System.IO.Path.Combine(Path.Cache, $"{id}.texture");
					if (File.Exists(path))
						File.Delete(path);
				}
				break;
			case ResourceEnumType.AssetBundle:
				Caching.ClearAllCachedVersions(id);
				break;
		}
	}
	
	/// <summary>
	/// Clears every registered id in turn through ClearResourceCache.
	/// </summary>
	public void ClearResourcesCache()
	{
		foreach (string id in _resources.Keys)
		{
			ClearResourceCache(id);
		}
	}
	
	/// <summary>
	/// The file name is taken from the URL as is, without the '-' to space change used for
	/// textures.
	/// </summary>
	public void ClearRawTextCache(string url)
	{
		string bundleName = GetFileNameFromUrl(url);
		string path = System.IO.Path.Combine(Path.Cache, $"{bundleName}.text");
		if (File.Exists(path))
			File.Delete(path);
	}
	
	public void ClearRawTextureCache(string url)
	{
		string textureName = GetFileNameFromUrl(url).Replace('-',' ');
		string path = System.IO.Path.Combine(Path.Cache, $"{textureName}.texture");
		if (File.Exists(path))
			File.Delete(path);
	}
	
	/// <summary>
	/// Removes the stored manifest text as well, so the next load finds no cached hash, and then
	/// drops all versions of the bundle from Caching.
	/// </summary>
	public void ClearRawAssetBundleCache(string url)
	{
		string bundleName = GetFileNameFromUrl(url);
		ClearRawTextCache(url);
		Caching.ClearAllCachedVersions(bundleName);
	}
	
	/// <summary>
	/// Only forgets the registered ids; nothing on disk is deleted.
	/// </summary>
	public void Clear()
	{
		if (!IsInitialized)
			return;
		
		if (_resources != null)
			_resources.Clear();
		// Cleared back to uninitialized, so that the next Initialization registers its resources again.
		_isInitialized = false;
	}
	
	/// <summary>
	/// A bundle counts as cached when its manifest text is stored under the URL's file name.
	/// </summary>
	public bool RawAssetBundleIsCached(string url)
	{
		string bundleName = GetFileNameFromUrl(url);
		return AssetBundleIsCached(bundleName);
	}
	
	/// <summary>
	/// Takes the id directly as the file name and reads the whole file just to test that it exists.
	/// </summary>
	public bool AssetBundleIsCached(string id)
	{
		return GetRawTextFromCache(id) != null;
	}

	/// <summary>
	/// The length is converted to mebibytes, so 52428800 bytes gives 50. The comparison is strict,
	/// so 50 available against 50 needed reports false.
	/// </summary>
	public void CheckFreeSpace(string url, Action<bool> result)
	{
		Network.Instance.Request(url, length =>
		{
			int available = simpleDiskWrapper.CheckAvailableSpace(true);
			float needed = (float)length / (1024 * 1024);
			result.Invoke(available > needed);
		}, TaskManager.TaskPriorityEnum.Default, 0);
	}
	
	#endregion
	#region helpers
	
	/// <summary>
	/// Logs an error and returns false for an unknown id or a type mismatch; callers then return
	/// without calling any callback.
	/// </summary>
	private bool CheckResourceType(string id, ResourceEnumType resourceType)
	{
		if (_resources.ContainsKey(id))
		{
			var resource = _resources[id];
			if (resource.ResourceType == resourceType)
				return true;
			Debug.LogErrorFormat("[ExternalResourceManager]: wrong resource id type [id = {0}, type = {1}]", id, resourceType);
			return false;
		}
		Debug.LogErrorFormat("[ExternalResourceManager]: resource id not found [id = {0}]", id);
		return false;
	}

	/// <summary>
	/// The object's kind depends on the type: text content, the texture file's path, or a loaded
	/// AssetBundle; null for unknown ids or a missing file.
	/// </summary>
	private object GetFromCache(string id)
	{
		if (_resources.ContainsKey(id))
		{
			var resource = _resources[id];
			switch (resource.ResourceType)
			{
				case ResourceEnumType.Text:
					return GetRawTextFromCache(id);
				case ResourceEnumType.Texture:
					return GetRawTextureFromCache(id);
				case ResourceEnumType.AssetBundle:
					return GetRawAssetBundleFromCache(id);
			}
		}
		return null;
	}
	
	/// <summary>
	/// Loads the file stored as "&lt;name&gt;.manifest" in the cache folder through
	/// AssetBundle.LoadFromFile; null when it doesn't exist.
	/// </summary>
	private AssetBundle GetRawAssetBundleFromCache(string bundleName)
	{
		var manifestPath = System.IO.Path.Combine(Path.Cache, $"{bundleName}.manifest");
		if (File.Exists(manifestPath))
		{
			var result = AssetBundle.LoadFromFile(manifestPath); 
			return result;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the file's contents, or null when the file doesn't exist.
	/// </summary>
	private string GetRawTextFromCache(string fileName)
	{
		var path = System.IO.Path.Combine(Path.Cache, $"{fileName}.text");
		if(File.Exists(path))
		{
			return File.ReadAllText(path);
		}
		return null;
	}
	
	/// <summary>
	/// Returns the path, not the bytes; callers read and decode the file themselves.
	/// </summary>
	private string GetRawTextureFromCache(string fileName)
	{
		var path = System.IO.Path.Combine(Path.Cache, $"{fileName}.texture");
		if(File.Exists(path))
		{
			return path;
		}
		return null;
	}

	/// <summary>
	/// Overwrites any existing file of that name.
	/// </summary>
	private void CacheRawText(string fileName, string data)
	{
		var path = System.IO.Path.Combine(Path.Cache, $"{fileName}.text");
		File.WriteAllText(path, data);
	}
	
	private void CacheRawTexture(string fileName, byte[] data)
	{
		var path = System.IO.Path.Combine(Path.Cache, $"{fileName}.texture");
		File.WriteAllBytes(path, data);
	}

	/// <summary>
	/// Uses Uri.LocalPath, so the query is ignored and the extension dropped:
	/// ".../data/config.json?v=2" gives "config". A relative URL makes the Uri constructor throw
	/// UriFormatException.
	/// </summary>
	private string GetFileNameFromUrl(string url)
	{
		var uri = new System.Uri(url);
		var fileName = System.IO.Path.GetFileNameWithoutExtension(uri.LocalPath);
		return fileName;
	}

	/// <summary>
	/// Takes the sixth line of the manifest and parses the text after its first colon, as in "Hash:
	/// &lt;hex digits&gt;". A manifest with fewer than six lines, or with no colon on that line,
	/// throws IndexOutOfRangeException.
	/// </summary>
	private Hash128 GetHashFromManifest(string manifest)
	{
		var hashString = manifest.Split("\n".ToCharArray())[5];
		var newHash = Hash128.Parse(hashString.Split(':')[1].Trim());
		return newHash;
	}
	
	#endregion
	#region internal implementations
	
	/// <summary>
	/// The settings entry named by the id holds the URL. If the manager isn't initialized or the
	/// type doesn't match, it returns without calling start, stop or result.
	/// </summary>
	public void GetTextInternal(string id, Action start, Action<float> progress, Action stop, Action<string, bool> result,
		TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		if (!IsInitialized)
			return;
		
		if (!CheckResourceType(id, ResourceEnumType.Text))
			return;
		
		var url = SingletonElement<SettingDB>.Instance["ExternalResourcesSetting"].GetParamterValue<string>(id);
		GetTextByUrlInternal(url, start, progress, stop, result, taskPriority);
	}
	
	/// <summary>
	/// Order: space check, start, request, then stop before result. A non-empty response is written
	/// to the cache only when it is new or its MD5 differs from the stored text, and it is reported
	/// with isCached false. An empty or null response falls back to the stored text (true), or null
	/// (false). When space is short, the Network queue is cleared and result is never called.
	/// </summary>
	public void GetTextByUrlInternal(string url, Action start, Action<float> progress, Action stop, Action<string, bool> result,
		TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		CheckFreeSpace(url, spaceAvailable =>
		{
			if (spaceAvailable)
			{
				start?.Invoke();
				Network.Instance.Request(url, progress, value =>
				{
					stop?.Invoke();
					if (!string.IsNullOrEmpty(value))
					{
						var rawFileName = GetFileNameFromUrl(url);
						var rawText = GetRawTextFromCache(rawFileName);
						if (!string.IsNullOrEmpty(rawText))
						{
							var hash = MelriRa.Utils.Security.StringToMD5Hash(rawText);
							// A leading byte order mark is dropped before hashing: the stored text is
							// read back without it.
							var responseHash = MelriRa.Utils.Security.StringToMD5Hash(value.TrimStart('\uFEFF'));
							if (!MelriRa.Utils.Security.CompareHash(hash, responseHash))
							{
								CacheRawText(rawFileName, value);
							}
							result.Invoke(value, false);
						}
						else
						{
							CacheRawText(rawFileName, value);
							result.Invoke(value, false);
						}
					}
					else
					{
						var rawFileName = GetFileNameFromUrl(url);
						var rawText = GetRawTextFromCache(rawFileName);
						if (!string.IsNullOrEmpty(rawText))
						{
							result.Invoke(rawText, true);
						}
						else
						{
							result.Invoke(null, false);
						}
					}
				}, taskPriority, _downloadingTimeout);
			}
			else
			{
				Network.Instance.Clear();
				GlobalEvent.BaseEvent<NotEnoughDiskSpace>.Call();
			}
		});
	}
	
	/// <summary>
	/// Same flow as the overload without parameters, but requestParameter is sent with the request;
	/// responses for different parameters share one cache file, as it is keyed by the URL's file
	/// name.
	/// </summary>
	public void GetTextByUrlInternal(string url, Dictionary<string, string> requestParameter, Action start, Action<float> progress, Action stop, Action<string, bool> result,
		TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		CheckFreeSpace(url, spaceAvailable =>
		{
			if (spaceAvailable)
			{
				start?.Invoke();
				Network.Instance.Request(url, requestParameter, progress, value =>
				{
					stop?.Invoke();
					if (!string.IsNullOrEmpty(value))
					{
						var rawFileName = GetFileNameFromUrl(url);
						var rawText = GetRawTextFromCache(rawFileName);
						if (!string.IsNullOrEmpty(rawText))
						{
							var hash = MelriRa.Utils.Security.StringToMD5Hash(rawText);
							var responseHash = MelriRa.Utils.Security.StringToMD5Hash(value.TrimStart('\uFEFF'));
							if (!MelriRa.Utils.Security.CompareHash(hash, responseHash))
							{
								CacheRawText(rawFileName, value);
							}
							result.Invoke(value, false);
						}
						else
						{
							CacheRawText(rawFileName, value);
							result.Invoke(value, false);
						}
					}
					else
					{
						var rawFileName = GetFileNameFromUrl(url);
						var rawText = GetRawTextFromCache(rawFileName);
						if (!string.IsNullOrEmpty(rawText))
						{
							result.Invoke(rawText, true);
						}
						else
						{
							result.Invoke(null, false);
						}
					}
				}, taskPriority, _downloadingTimeout);
			}
			else
			{
				Network.Instance.Clear();
				GlobalEvent.BaseEvent<NotEnoughDiskSpace>.Call();
			}
		});
	}

	/// <summary>
	/// Resolves the id to a URL like GetTextInternal and returns silently on the same checks.
	/// </summary>
	public void GetTextureInternal(string id, Action start, Action<float> progress, Action stop, Action<Texture2D, bool> result,
		TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		if (!IsInitialized)
			return;
		
		if (!CheckResourceType(id, ResourceEnumType.Texture))
			return;

		var url = SingletonElement<SettingDB>.Instance["ExternalResourcesSetting"].GetParamterValue<string>(id);
		GetTextureByUrlInternal(url, start, progress, stop, result, taskPriority);
	}
	
	/// <summary>
	/// Each non-null download is re-encoded as PNG and overwrites the cache file, with no
	/// comparison; a null download falls back to that file with isCached true, or to null and
	/// false.
	/// </summary>
	public void GetTextureByUrlInternal(string url, Action start, Action<float> progress, Action stop, Action<Texture2D, bool> result,
		TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		CheckFreeSpace(url, spaceAvailable =>
		{
			if (spaceAvailable)
			{
				start?.Invoke();
				Network.Instance.Request(url, progress, value =>
				{
					stop?.Invoke();
					var textureName = GetFileNameFromUrl(url).Replace('-',' ');
					if (value != null)
					{
						CacheRawTexture(textureName, value.EncodeToPNG());
						result.Invoke(value, false);
					}
					else
					{
						var rawTexture = GetRawTextureFromCache(textureName);
						if (!string.IsNullOrEmpty(rawTexture))
						{
							byte[] bytes = File.ReadAllBytes(rawTexture);
							Texture2D tex = new Texture2D(1, 1);
							tex.LoadImage(bytes, true);
							result.Invoke(tex, true);
						}
						else
						{
							result.Invoke(null, false);
						}
					}
				}, taskPriority, _downloadingTimeout);
			}
			else
			{
				Network.Instance.Clear();
				GlobalEvent.BaseEvent<NotEnoughDiskSpace>.Call();
			}
		});
	}

	/// <summary>
	/// Always passes false for onlyFromCache, so the manifest is fetched each time.
	/// </summary>
	public void GetAssetBundleInternal(string id, Action start, Action<float> progress, Action stop, Action<AssetBundle> result,
		TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		if (!IsInitialized)
			return;
		
		if (!CheckResourceType(id, ResourceEnumType.AssetBundle))
			return;

		var url = SingletonElement<SettingDB>.Instance["ExternalResourcesSetting"].GetParamterValue<string>(id);
		GetAssetBundleByUrlInternal(url, false, start, progress, stop, result, taskPriority);
	}

	/// <summary>
	/// The bundle's own manifest text is stored under the bundle name, and its hash picks the
	/// version to request. A default Hash128 in cachedHash means no manifest is stored.
	/// </summary>
	public void GetAssetBundleByUrlInternal(string url, bool onlyFromCache, Action start, Action<float> progress, Action stop, Action<AssetBundle> result,
		TaskManager.TaskPriorityEnum taskPriority = TaskManager.TaskPriorityEnum.Default)
	{
		var manifestUrl = url + ".manifest";
		var newHash = new Hash128();
		bool isFromCache = false;
		var bundleName = GetFileNameFromUrl(url);
		var cachedManifest = GetRawTextFromCache(bundleName);
		var cachedHash = (cachedManifest == null) ? new Hash128() : GetHashFromManifest(cachedManifest);
		// Raises start and then requests the bundle for the given hash; each invocation raises
		// start again.
		System.Action<Hash128, Action<AssetBundle>> loadAssetBundle = (bundleHash, localResult) =>
		{
			start?.Invoke();
			Network.Instance.Request(url, bundleHash, progress, localResult, taskPriority, _downloadingTimeout);
		};

		// If onlyFromCache is set but no manifest is stored, it falls through to the normal
		// manifest check.
		if (onlyFromCache && cachedHash != new Hash128())
		{
			loadAssetBundle.Invoke(cachedHash, value =>
			{
				stop?.Invoke();
				result.Invoke(value);
			});
			return;
		}

		// The manifest is fetched with no progress callback and at default priority, whatever
		// taskPriority was given.
		Network.Instance.Request(manifestUrl, null, manifest =>
		{
			if (!string.IsNullOrEmpty(manifest))
			{
				newHash = GetHashFromManifest(manifest);
				// An unreadable hash in a fresh manifest switches to the cached version if one
				// exists; otherwise the download goes ahead with that hash.
				if (!newHash.isValid)
				{
					if (cachedHash != new Hash128())
						isFromCache = true;
				}
			}
			else
			{
				if (cachedHash != new Hash128())
					isFromCache = true;
			}

			if (isFromCache)
			{
				loadAssetBundle.Invoke(cachedHash, value =>
				{
					stop?.Invoke();
					result.Invoke(value);
				});
			}
			else
			{
				// Free space is checked only when a new version is to be downloaded; cached
				// versions skip the check.
				CheckFreeSpace(url, spaceAvailable =>
				{
					if (spaceAvailable)
					{
						loadAssetBundle.Invoke(newHash, value =>
						{
							stop?.Invoke();
							if (value != null)
							{
								// The new manifest is stored only after the bundle loaded, so the
								// cached hash always names a version that was loaded at least
								// once.
								CacheRawText(bundleName, manifest);
								result.Invoke(value);
							}
							else if (cachedHash != new Hash128())
							{
								// Falls back to the cached version; stop has already run, and this
								// second request raises start again with no stop after it.
								loadAssetBundle.Invoke(cachedHash, result);
							}
							else
							{
								result.Invoke(null);
							}
						});
					}
					else
					{
						// With too little space, stop is raised before the cached version or null
						// is returned, and NotEnoughDiskSpace is raised in both cases.
						stop?.Invoke();
						if (cachedHash != new Hash128())
						{
							loadAssetBundle.Invoke(cachedHash, result);
						}
						else
						{
							result.Invoke(null);
							Network.Instance.Clear();
						}
						GlobalEvent.BaseEvent<NotEnoughDiskSpace>.Call();
					}
				});
			}
		}, TaskManager.TaskPriorityEnum.Default, _downloadingTimeout);
	}
	
	#endregion
	
	/// <summary>
	/// Set by the parameterless Initialization and reset by Clear; the id-based loaders and GetPack
	/// check it.
	/// </summary>
	private bool _isInitialized;
	private int _downloadingTimeout;
}
