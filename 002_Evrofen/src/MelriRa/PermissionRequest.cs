/*
 * Requests Android runtime permissions, both as a startup chain over RequiredPermission and on
 * demand through the Check event. Start, ordered by ExecuteOrder 20, reads the SDK level; from 23
 * up it requests the listed permissions one at a time. RequestResultHandler advances
 * _currentCheckingPermission after each grant and stops at the first denial. The outcome goes to
 * GameInternal.RequiredPermit and fires RequiredPermit or RequiredNotPermit; below 23 everything
 * counts as granted.
 */
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
    [ElementDefinition(Name = "Mobile Permission Request", Path = "_MelriRa/Common", Tooltip = "mobile permission request")]
    public class PermissionRequest : Element
    {
        /// <summary>
        /// Each constructor fills one of the two permission properties; the other keeps its default
        /// value.
        /// </summary>
        public sealed class Check : GlobalEvent.BaseEvent<Check>
        {
            public Check(AndroidPermission permission, System.Action<bool> result)
            {
                GooglePermission = permission;
                Result = result;
            }

            public Check(UserAuthorization permission, System.Action<bool> result)
            {
                ApplePermission = permission;
                Result = result;
            }

            public System.Action<bool> Result { get; private set; }
            public AndroidPermission GooglePermission { get; private set; }
            public UserAuthorization ApplePermission { get; private set; }
        }

        /// <summary>
        /// Names are appended verbatim to "android.permission." by GetPermissionStr, so each must
        /// match the platform's permission constant exactly.
        /// </summary>
        public enum AndroidPermission
        {
            INTERNET,
            ACCESS_NETWORK_STATE,
            READ_EXTERNAL_STORAGE,
            WRITE_EXTERNAL_STORAGE,
            READ_PHONE_STATE,
            ACCESS_FINE_LOCATION,
            ACCESS_COARSE_LOCATION,
            RECORD_AUDIO,
            ACCESS_WIFI_STATE
        }

        public OUTPUT_POINT RequiredPermit = new OUTPUT_POINT();

        public OUTPUT_POINT RequiredNotPermit = new OUTPUT_POINT();

        public System.Collections.Generic.List<AndroidPermission> RequiredPermission = new System.Collections.Generic.List<AndroidPermission>();

        /// <summary>
        /// Index of the next entry to request; post-incremented each time a request is made.
        /// </summary>
        int _currentCheckingPermission;

        System.Action<bool> _currentCheckResultCallback;

        public override void Constructor()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Subscribe(this);
        }

        [GlobalEvent.HandlerEvent]
        void OnCheck(Check ev)
        {
            // A permission that is already granted answers true at once without a request.
            if (!AndroidPermissionsManager.IsPermissionGranted(GetPermissionStr(ev.GooglePermission)))
            {
                Request(ev.GooglePermission, ev.Result);
            }
            else
            {
                ev.Result(true);
            }
        }

        [ExecuteOrder(Order = 20)]
        void Start()
        {
            int sdkLevel = GetSDKLevel();

            Debug.LogFormat("Permission Request: Start [{0} : {1}]", sdkLevel, RequiredPermission.Count);

            if (sdkLevel >= 23)
            {
                // With an empty list on SDK 23 or above, neither output fires and RequiredPermit
                // is not set.
                if (RequiredPermission.Count > 0)
                {
                    Request(RequiredPermission[_currentCheckingPermission++], RequestResultHandler);
                }
            }
            else
            {
                Debug.Log("Permission Request: End [Success]");
                Singleton<GameApp>.Instance.GameInternal.RequiredPermit = true;
                RequiredPermit.Execute();
            }
        }

        /// <summary>
        /// For example, with [INTERNET, RECORD_AUDIO], Start requests index 0 and moves the index
        /// to 1. A grant requests index 1 and moves it to 2; the next grant finds 2 equal to Count
        /// and reports success.
        /// </summary>
        void RequestResultHandler(bool result)
        {
            if (result)
            {
                if (_currentCheckingPermission < RequiredPermission.Count)
                {
                    Request(RequiredPermission[_currentCheckingPermission++], RequestResultHandler);
                }
                else
                {
                    Debug.Log("Permission Request: End [Success]");
                    Singleton<GameApp>.Instance.GameInternal.RequiredPermit = true;
                    RequiredPermit.Execute();
                }
            }
            else
            {
                Debug.Log("Permission Request: End [Unsuccess]");
                Singleton<GameApp>.Instance.GameInternal.RequiredPermit = false;
                RequiredNotPermit.Execute();
            }
        }

        public void Dispose()
        {
            MonoBehaviourSingleton<GlobalEvent>.Instance.Unsubscribe(this);
        }

        void Request(AndroidPermission permission, System.Action<bool> resultFeedback)
        {
            // The first lambda forwards true and the second false; both ignore the value they
            // receive.
            AndroidPermissionCallback callback = new AndroidPermissionCallback(
            value =>
            {
                resultFeedback(true);
            },
            value =>
            {
                resultFeedback(false);
            });
            AndroidPermissionsManager.RequestPermission(new string[] { GetPermissionStr(permission) }, callback);
        }

        string GetPermissionStr(AndroidPermission permission)
        {
            // For example, RECORD_AUDIO becomes "android.permission.RECORD_AUDIO".
            return StringExt.Fmt("android.permission.{0}", permission);
        }

        int GetSDKLevel()
        {
            // Takes the three characters after the first hyphen in the OS string and parses them
            // as an integer; Start compares the result with 23.
            return int.Parse(SystemInfo.operatingSystem.Substring(SystemInfo.operatingSystem.IndexOf("-") + 1, 3));
        }
    }
}
