/*
 * Shared helpers for the MelriRa game code, grouped in nested static classes. Tween provides
 * coroutines that push interpolated values to a callback each frame, and Animation feeds them to
 * TaskManager instances to scale buttons and widgets. GUI finds uGUI components under a VSObject's
 * GameObject to wire handlers and set values. SQLiteDB keeps one open connection for a key/value
 * table, Security hashes and encrypts strings with a key derived from the Android device id, and
 * Path builds folders under Application.persistentDataPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using Evrofen;
using PTools;

using SQLite4Unity3d;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelriRa
{
	public sealed class Utils
	{
		public static class Tween
		{
			/// <summary>
			/// Each frame advances t by deltaTime, clamped to time, so the final update receives
			/// exactly `to`; e.g. time 0.5 with frames of 0.2 gives fractions 0.4, 0.8 and 1.0. The
			/// first update runs before the first yield.
			/// </summary>
			public static IEnumerator Vector(Vector3 from, Vector3 to, float time, Action<Vector3> update)
			{
				var t = 0.0f;
				do
				{
					t = Mathf.Clamp(t + Time.deltaTime, 0.0f, time);
					update(Vector3.Lerp(from, to, t / time));
					yield return null;
				}
				while (t < time);
			}

			/// <summary>
			/// Loops forever, so it stops only when the enumerator is no longer advanced. At each
			/// end t is clamped and the direction flips, so `from` and `to` are each hit exactly
			/// once per pass; direction -1 starts at 0 and flips to forward at once.
			/// </summary>
			public static IEnumerator VectorPingPong(Vector3 from, Vector3 to, float time, Action<Vector3> update, int direction = 1)
			{
				var t = 0.0f;
				var currentDirection = direction;
				while (true)
				{
					t = Mathf.Clamp(t + currentDirection * Time.deltaTime, 0.0f, time);
					update(Vector3.Lerp(from, to, t / time));
					if (t == time || t == 0) currentDirection = -currentDirection; //reverse direction							
					yield return null;
				}
			}

			public static IEnumerator Float(float from, float to, float time, Action<float> update)
			{
				var t = 0.0f;
				do
				{
					t = Mathf.Clamp(t + Time.deltaTime, 0.0f, time);
					update(Mathf.Lerp(from, to, t / time));
					yield return null;
				}
				while (t < time);
			}

			public static IEnumerator FloatPingPong(float from, float to, float time, Action<float> update, int direction = 1)
			{
				var t = 0.0f;
				var currentDirection = direction;
				while (true)
				{
					t = Mathf.Clamp(t + currentDirection * Time.deltaTime, 0.0f, time);
					update(Mathf.Lerp(from, to, t / time));
					if (t == time || t == 0) currentDirection = -currentDirection; //reverse direction							
					yield return null;
				}
			}

			/// <summary>
			/// The loop recomputes the remaining span after each update and stops once it is zero
			/// or less, so update never gets that final value; if expiredTime is already past,
			/// update still runs once with a negative span.
			/// </summary>
			public static IEnumerator DateTimeTimer(DateTime expiredTime, Action<TimeSpan> update)
			{
				var deltaTime = expiredTime.Subtract(DateTime.Now);
				do
				{
					update(deltaTime);
					deltaTime = expiredTime.Subtract(DateTime.Now);
					yield return null;
				}
				while (deltaTime.TotalSeconds > 0);
			}
		}

		public static class GUI
		{
			/// <summary>
			/// The subscribe and set helpers below act on the first matching component on the root
			/// or its children and do nothing when the root or the component is missing.
			/// </summary>
			public static void ButtonSubscribe(VSObject container, UnityAction clickHandler)
			{
				var root = container.Get<GameObject>();
				if (root != null)
				{
					var button = root.GetComponentInChildren<Button>();
					if (button != null)
					{
						button.onClick.AddListener(clickHandler);
					}
				}
			}

			public static void ToggleSubscribe(VSObject container, UnityAction<bool> toggleChangedHandler)
			{
				var root = container.Get<GameObject>();
				if (root != null)
				{
					var toggle = root.GetComponentInChildren<Toggle>();
					if (toggle != null)
					{
						toggle.onValueChanged.AddListener(toggleChangedHandler);
					}
				}
			}

			public static void DropDownSubscribe(VSObject container, UnityAction<int> dropDownChanged)
			{
				var root = container.Get<GameObject>();
				if (root != null)
				{
					var dropDown = root.GetComponentInChildren<Dropdown>();
					if (dropDown != null)
					{
						dropDown.onValueChanged.AddListener(dropDownChanged);
					}
				}
			}

			public static void SliderSubscribe(VSObject container, UnityAction<float> sliderValueChanged)
			{
				var root = container.Get<GameObject>();
				if (root != null)
				{
					var slider = root.GetComponentInChildren<Slider>();
					if (slider != null)
					{
						slider.onValueChanged.AddListener(sliderValueChanged);
					}
				}
			}

			public static void DropDownSetOptions(VSObject container, List<string> options)
			{
				var root = container.Get<GameObject>();
				if (root != null)
				{
					var dropDown = root.GetComponentInChildren<Dropdown>();
					if (dropDown != null)
					{
						dropDown.ClearOptions();
						dropDown.AddOptions(options);
					}
				}
			}

			public static void SetDrowDownSelectValue(VSObject container, int value)
			{
				var root = container.Get<GameObject>();
				if (root != null)
				{
					var dropDown = root.GetComponentInChildren<Dropdown>();
					if (dropDown != null)
					{
						dropDown.value = value;
					}
				}
			}

			public static void SetSliderValue(VSObject container, float value)
			{
				var root = container.Get<GameObject>();
				if (root != null)
				{
					var slider = root.GetComponentInChildren<Slider>();
					if (slider != null)
					{
						slider.value = value;
					}
				}
			}

			/// <summary>
			/// data must be a boxed KeyValuePair&lt;string, Font&gt;, since any other non-null type
			/// makes the cast throw; a null Font keeps the text's current font.
			/// </summary>
			public static void SetTextLocalization(Text text, object data)
			{
				if (data == null) return;
				var kvp = (KeyValuePair<string, Font>)data;
				text.text = kvp.Key;
				if (kvp.Value != null)
				{
					text.font = kvp.Value;
				}
			}

			/// <summary>
			/// A non-Sprite value clears the sprite through the `as` cast before the image is
			/// resized to its sprite.
			/// </summary>
			public static void SetImageLocalization(Image image, object data)
			{
				if (data == null) return;
				var spr = data as Sprite;
				image.sprite = spr;
				image.SetNativeSize();
			}

			/// <summary>
			/// Pairs eventTriggerTypes[i] with eventActions[i], so eventActions needs at least as
			/// many items; the EventTrigger must sit on the root itself, not on a child.
			/// </summary>
			public static void SubscribeEventTrigger(VSObject container, List<EventTriggerType> eventTriggerTypes, List<UnityAction<BaseEventData>> eventActions)
			{
				var eventTrigger = container.Get<GameObject>().GetComponent<EventTrigger>();
				for (int i = 0; i < eventTriggerTypes.Count; ++i)
				{
					var triggerEvent = new EventTrigger.Entry();
					triggerEvent.eventID = eventTriggerTypes[i];
					triggerEvent.callback.AddListener(eventActions[i]);
					eventTrigger.triggers.Add(triggerEvent);
				}
			}

			/// <summary>
			/// Unlike the subscribe helpers, this checks neither the root nor the Selectable for
			/// null.
			/// </summary>
			public static void SetWidgetInteractible(VSObject container, bool state)
			{
				var root = container.Get<GameObject>();
				var selectable = root.GetComponentInChildren<Selectable>();
				selectable.interactable = state;
			}

			/// <summary>
			/// state true fades 0 to 1 and false fades 1 to 0 through a DOTween virtual float;
			/// start and complete may be null, but update is called every step.
			/// </summary>
			public static void WidgetAlphaTweener(bool state, float time, Action start, Action<float> update, Action complete)
			{
				if (start != null)
					start();

				var from = state ? 0.0f : 1.0f;
				var to = state ? 1.0f : 0.0f;
				var tween = DOVirtual.Float(from, to, time, (value) =>
				{
					update(value);
				});

				if (complete != null)
				{
					tween.onComplete = () =>
					{
						complete();
					};
				}
			}
		}

		public static class Animation
		{
			/// <summary>
			/// All three scales are multiples of the current localScale, e.g. scale 1 with powers
			/// 0.5, 1.2 and 1 gives 0.5, 1.2 and 1.0; both tweens go to one new TaskManager.
			/// </summary>
			public static void WidgetScaling(VSObject container, float fromPower, float upPower, float downPower, float upTime, float downTime)
			{
				var go = container.Get<GameObject>();
				var fromScale = go.transform.localScale * fromPower;
				var upScale = go.transform.localScale * upPower;
				var downScale = go.transform.localScale * downPower;
				var taskManager = new TaskManager();
				taskManager.AddTask(Utils.Tween.Vector(fromScale, upScale, upTime, (value) => { go.transform.localScale = value; }), TaskManager.TaskPriorityEnum.Default);
				taskManager.AddTask(Utils.Tween.Vector(upScale, downScale, downTime, (value) => { go.transform.localScale = value; }), TaskManager.TaskPriorityEnum.Default);
			}

			/// <summary>
			/// Each call adds another ESUpDownHelper to the button. Both handlers clear the pending
			/// tween and start from the current scale, so an interrupted tween continues without a
			/// jump; startScale is captured once here, so later changes to the button's scale are
			/// not followed.
			/// </summary>
			public static void ButtonScaling(VSObject container, float power, float time)
			{
				var button = container.Get<GameObject>().GetComponentInChildren<Button>();
				var buttonGameObject = button.gameObject;
				var eventsHelper = buttonGameObject.AddComponent<ESUpDownHelper>();
				var startScale = buttonGameObject.transform.localScale;
				var powerScale = power * startScale;
				var taskManager = new TaskManager();
				eventsHelper.RegisterHandlers(() =>
				{
					if (button.interactable)
					{
						taskManager.Clear();
						taskManager.AddTask(Utils.Tween.Vector(buttonGameObject.transform.localScale, powerScale, time, (value) => { buttonGameObject.transform.localScale = value; }), TaskManager.TaskPriorityEnum.Default);
					}
				}, () =>
				{
					if (button.interactable)
					{
						taskManager.Clear();
						taskManager.AddTask(Utils.Tween.Vector(buttonGameObject.transform.localScale, startScale, time, (value) => { buttonGameObject.transform.localScale = value; }), TaskManager.TaskPriorityEnum.Default);
					}
				});
			}

			/// <summary>
			/// The endless ping-pong starts at once, and the returned TaskManager is the caller's
			/// handle to it. The first handler grows the button in half the time; the second
			/// shrinks it back in half the time, then queues a new ping-pong.
			/// </summary>
			public static TaskManager ButtonPulsation(VSObject container, float power, float time)
			{
				var button = container.Get<GameObject>().GetComponentInChildren<Button>();
				var buttonGameObject = button.gameObject;
				var eventsHelper = buttonGameObject.AddComponent<ESUpDownHelper>();
				var startScale = buttonGameObject.transform.localScale;
				var powerScale = startScale * power;
				var halfTime = time / 2.0f;
				var taskManager = new TaskManager();

				taskManager.AddTask(Utils.Tween.VectorPingPong(startScale, powerScale, time, 
										(value) => 
										{
											buttonGameObject.transform.localScale = value;
										}, 1),
										TaskManager.TaskPriorityEnum.Default);

				eventsHelper.RegisterHandlers(() =>
				{
					if (button.interactable)
					{
						taskManager.Clear();
						taskManager.AddTask(Utils.Tween.Vector(buttonGameObject.transform.localScale, powerScale, halfTime, (value) => { buttonGameObject.transform.localScale = value; }), TaskManager.TaskPriorityEnum.Default);
					}
				}, () =>
				{
					if (button.interactable)
					{
						taskManager.Clear();
						taskManager.AddTask(Utils.Tween.Vector(buttonGameObject.transform.localScale, startScale, halfTime, (value) => { buttonGameObject.transform.localScale = value; }), TaskManager.TaskPriorityEnum.Default);
						taskManager.AddTask(Utils.Tween.VectorPingPong(startScale, powerScale, time, 
										(value) => 
										{
											buttonGameObject.transform.localScale = value;
										}, 1),
										TaskManager.TaskPriorityEnum.Default);
					}
				});

				return taskManager;
			}
		}

		/// <summary>
		/// Stores strings by key in one SQLite table; OpenDataBase must run before the other
		/// methods, which use the single _currentConnection. Inside Utils the name Path means
		/// Utils.Path, so the file system class is written out in full.
		/// </summary>
		public sealed class SQLiteDB : Singleton<SQLiteDB>
		{
			[Table("DataStorage")]
			public class StorageData
			{
				/// <summary>
				/// DataType is the key that WriteData and ReadData look rows up by.
				/// </summary>
				[PrimaryKey, Unique]
				public string DataType { get; set; }
				public string Data { get; set; }
			}
			private SQLiteConnection _currentConnection;

			/// <summary>
			/// The folder under Path.Data is created first; the table is created only when the file
			/// is new, so an existing file is assumed to have it.
			/// </summary>
			public void OpenDataBase(string dataBaseName)
			{
				Path.CheckExistPath(Path.Data);
				var fullDataBasePath = System.IO.Path.Combine(Path.Data, dataBaseName);
				if (System.IO.File.Exists(fullDataBasePath))
				{
					_currentConnection = new SQLiteConnection(fullDataBasePath, SQLiteOpenFlags.ReadWrite, false);
				}
				else
				{
					_currentConnection = new SQLiteConnection(fullDataBasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
					_currentConnection.CreateTable<StorageData>(CreateFlags.None);
				}
			}

			/// <summary>
			/// Looks the key up before the transaction, then inserts a new row or overwrites the
			/// existing one; an exception rolls back and is logged rather than thrown to the
			/// caller.
			/// </summary>
			public void WriteData(string dataType, string data, bool insert = false)
			{
				try
				{
					var infoData = new StorageData { DataType = dataType, Data = data };
					var findData = _currentConnection.Find<StorageData>(dataType);

					_currentConnection.BeginTransaction();
					if(findData == null)
					{
						_currentConnection.Insert(infoData);
					}
					else
					{
						_currentConnection.Update(infoData);
					}
					_currentConnection.Commit();
				}
				catch (Exception e)
				{
					_currentConnection.Rollback();
					Debug.LogException(e);
				}
			}
			
			/// <summary>
			/// Get throws when the key is absent and the catch returns an empty string, so a
			/// missing key and a stored empty string read the same.
			/// </summary>
			public string ReadData(string dataType)
			{
				try
				{
					var info = _currentConnection.Get<StorageData>(dataType);
					return info.Data;
				}
				catch
				{
					return string.Empty;
				}
			}

			public void CloseDataBase()
			{
				_currentConnection.Close();
			}
		}

		public static class Security
		{
			/// <summary>
			/// One MD5 instance is created on first use and shared by every hashing call below.
			/// </summary>
			public static System.Security.Cryptography.MD5 Hash
			{
				get
				{
					if (_md5Hasher == null)
					{
						_md5Hasher = System.Security.Cryptography.MD5.Create();
					}
					return _md5Hasher;
				}
			}

			/// <summary>
			/// Asks Android through JNI for the Settings.Secure android_id of the current
			/// activity's content resolver. The value is cached, but an empty result is fetched
			/// again on the next read.
			/// </summary>
			public static string DeviceId
			{
				get
				{
					if (string.IsNullOrEmpty(_deviceId))
					{
						var clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						var actity = clazz.GetStatic<AndroidJavaObject>("currentActivity");
						var resolver = actity.Call<AndroidJavaObject>("getContentResolver");
						var settingsClass = new AndroidJavaClass("android.provider.Settings$Secure");
						_deviceId = settingsClass.CallStatic<string>("getString", resolver, "android_id");
					}
					return _deviceId;
				}
			}

			public static byte[] StringToMD5Hash(string str)
			{
				var bytes = System.Text.Encoding.UTF8.GetBytes(str);
				return Hash.ComputeHash(bytes);
			}

			/// <summary>
			/// Two nulls count as equal; otherwise the arrays must match in length and in every
			/// byte.
			/// </summary>
			public static bool CompareHash(byte[] one, byte[] two)
			{
				if (one == null && two == null) return true;
				if (one == null || two == null) return false;
				if (one.Length != two.Length) return false;

				for (int i = 0, count = one.Length; i < count; ++i)
				{
					if (one[i] != two[i]) return false;
				}

				return true;
			}

			/// <summary>
			/// The key is the 16-byte MD5 of the device id, used for TripleDES in ECB mode with
			/// PKCS7 padding, and the cipher text is returned as Base64. With no device id the
			/// input is returned unchanged.
			/// </summary>
			public static string EncryptString(string str)
			{
				if (string.IsNullOrEmpty(DeviceId) == false)
				{
					var key = System.Text.Encoding.UTF8.GetBytes(DeviceId);
					var keyBytes = Hash.ComputeHash(key);
					var bytesToBeEncrypted = System.Text.Encoding.UTF8.GetBytes(str);

					using (var cryptoServiceProvider = new System.Security.Cryptography.TripleDESCryptoServiceProvider() { Key = keyBytes, Mode = System.Security.Cryptography.CipherMode.ECB, Padding = System.Security.Cryptography.PaddingMode.PKCS7 })
					{
						var transform = cryptoServiceProvider.CreateEncryptor();
						var encryptedEncodedBytes = transform.TransformFinalBlock(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
						return Convert.ToBase64String(encryptedEncodedBytes);
					}
				}
				return str;
			}

			/// <summary>
			/// Mirrors EncryptString: input must be Base64 made with the same device id, or the
			/// conversion or decryption throws; with no device id the input is returned unchanged.
			/// </summary>
			public static string DecryptString(string str)
			{
				if (string.IsNullOrEmpty(DeviceId) == false)
				{
					var bytesToBeDecrypted = Convert.FromBase64String(str);
					var key = System.Text.Encoding.UTF8.GetBytes(DeviceId);
					var keyBytes = Hash.ComputeHash(key);

					using (var cryptoServiceProvider = new System.Security.Cryptography.TripleDESCryptoServiceProvider() { Key = keyBytes, Mode = System.Security.Cryptography.CipherMode.ECB, Padding = System.Security.Cryptography.PaddingMode.PKCS7 })
					{

						var transform = cryptoServiceProvider.CreateDecryptor();
						var decryptedBytes = transform.TransformFinalBlock(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
						return System.Text.Encoding.UTF8.GetString(decryptedBytes);
					}
				}
				return str;
			}

			private static System.Security.Cryptography.MD5 _md5Hasher;
			private static string _deviceId = string.Empty;
		}

		public static class Path
		{
			/// <summary>
			/// Folder that SQLiteDB.OpenDataBase places database files in.
			/// </summary>
			public static string Data
			{
				get
				{
					var root = Application.persistentDataPath;
					return System.IO.Path.Combine(root, "GameDataStorage");
				}
			}

			public static string Cache
			{
				get
				{
					var root = Application.persistentDataPath;
					return System.IO.Path.Combine(root, "Cache");
				}
			}

			public static string Root
			{
				get
				{
					var root = Application.persistentDataPath;
					return root;
				}
			}

			/// <summary>
			/// CreateDirectory also creates any missing parent folders of the path.
			/// </summary>
			public static void CheckExistPath(string path)
			{
				if (!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
				}
			}
		}
	}
}
