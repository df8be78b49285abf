// Stand-in for PaperPlaneTools' Rate Box (PaperPlaneTools.RateBox), which cannot be had here: it decides from its
// conditions (sessions, custom events, delays after install and launch, postpone cooldown, connection) whether the
// rate prompt shows, keeps its counters in PlayerPrefs, and hands the alert to the custom window (AlertAdapter). With
// no window set there is no platform dialog here: the alert is only recorded (ShownAlerts).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBox
    {
        private const string SessionCountKey = "RateBox.SessionCount";
        private const string CustomEventsCountKey = "RateBox.CustomEventsCount";
        private const string InstallTimeKey = "RateBox.InstallTime";
        private const string PostponeTimeKey = "RateBox.PostponeTime";
        private const string DoneKey = "RateBox.Done";

        private static RateBox _instance;

        private DateTime _launchTime;
        public static RateBox Instance => _instance ?? (_instance = new RateBox());

        public bool DebugMode { get; set; }

        public IAlertPlatformAdapter AlertAdapter { get; set; }

        public string Url { get; private set; }
        public RateBoxConditions Conditions { get; private set; }
        public RateBoxTextSettings TextSettings { get; private set; }
        public RateBoxSettings Settings { get; private set; }

        /// <summary>Alerts shown, in order.</summary>
        public readonly List<Alert> ShownAlerts = new List<Alert>();

        /// <summary>The store page, as a store link without a host: the App Store's on iOS, Google Play's elsewhere.</summary>
        public static string GetStoreUrl(string appStoreId, string googlePlayId)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return "itms-apps://app/id" + appStoreId;
            }
            return "market://details?id=" + googlePlayId;
        }

        /// <summary>Sets the prompt up; each call counts as one session of the app.</summary>
        public void Init(string url, RateBoxConditions conditions, RateBoxTextSettings textSettings, RateBoxSettings settings)
        {
            Url = url;
            Conditions = conditions ?? new RateBoxConditions();
            TextSettings = textSettings ?? new RateBoxTextSettings();
            Settings = settings ?? new RateBoxSettings();
            _launchTime = DateTime.UtcNow;

            if (!PlayerPrefs.HasKey(InstallTimeKey))
            {
                PlayerPrefs.SetString(InstallTimeKey, _launchTime.ToBinary().ToString());
            }
            PlayerPrefs.SetInt(SessionCountKey, PlayerPrefs.GetInt(SessionCountKey, 0) + 1);
            PlayerPrefs.Save();
            Log("init, session " + PlayerPrefs.GetInt(SessionCountKey, 0));
        }

        /// <summary>Shows the prompt if every condition holds.</summary>
        public void Show()
        {
            if (CheckConditions())
            {
                ForceShow();
            }
        }

        /// <summary>Shows the prompt whatever the conditions.</summary>
        public void ForceShow()
        {
            var text = TextSettings ?? new RateBoxTextSettings();
            var alert = new Alert
            {
                Title = text.Title,
                Message = text.Message,
                PositiveButton = string.IsNullOrEmpty(text.RateButtonTitle) ? null : new Alert.Button(text.RateButtonTitle, Rate),
                NeutralButton = string.IsNullOrEmpty(text.PostponeButtonTitle) ? null : new Alert.Button(text.PostponeButtonTitle, Postpone),
                NegativeButton = string.IsNullOrEmpty(text.RejectButtonTitle) ? null : new Alert.Button(text.RejectButtonTitle, Reject)
            };
            ShownAlerts.Add(alert);
            Log("show [" + alert.Title + "]");

            if (AlertAdapter != null)
            {
                AlertAdapter.Show(alert);
            }
        }

        /// <summary>Only a test calls this: a fresh rate box, as at a fresh start of the app (the PlayerPrefs stay).</summary>
        internal static void ResetForTest()
        {
            _instance = null;
        }

        private bool CheckConditions()
        {
            if (Conditions == null)
            {
                return false;
            }
            if (PlayerPrefs.GetInt(DoneKey, 0) == 1)
            {
                return Fail("already rated or rejected");
            }
            if (PlayerPrefs.GetInt(SessionCountKey, 0) < Conditions.MinSessionCount)
            {
                return Fail("too few sessions");
            }
            if (PlayerPrefs.GetInt(CustomEventsCountKey, 0) < Conditions.MinCustomEventsCount)
            {
                return Fail("too few custom events");
            }

            var now = DateTime.UtcNow;
            if ((now - ReadTime(InstallTimeKey, now)).TotalSeconds < Conditions.DelayAfterInstallInSeconds)
            {
                return Fail("too soon after install");
            }
            if ((now - _launchTime).TotalSeconds < Conditions.DelayAfterLaunchInSeconds)
            {
                return Fail("too soon after launch");
            }
            if (PlayerPrefs.HasKey(PostponeTimeKey) && (now - ReadTime(PostponeTimeKey, now)).TotalSeconds < Conditions.PostponeCooldownInSeconds)
            {
                return Fail("postponed");
            }
            if (Conditions.RequireInternetConnection && Application.internetReachability == NetworkReachability.NotReachable)
            {
                return Fail("no internet connection");
            }
            return true;
        }

        private void Rate()
        {
            PlayerPrefs.SetInt(DoneKey, 1);
            PlayerPrefs.Save();
            Application.OpenURL(Url);
        }

        private void Postpone()
        {
            PlayerPrefs.SetString(PostponeTimeKey, DateTime.UtcNow.ToBinary().ToString());
            PlayerPrefs.Save();
        }

        private void Reject()
        {
            PlayerPrefs.SetInt(DoneKey, 1);
            PlayerPrefs.Save();
        }

        private static DateTime ReadTime(string key, DateTime fallback)
        {
            long binary;
            return long.TryParse(PlayerPrefs.GetString(key, string.Empty), out binary) ? DateTime.FromBinary(binary) : fallback;
        }

        private bool Fail(string reason)
        {
            Log("not shown: " + reason);
            return false;
        }

        private void Log(string message)
        {
            if (DebugMode)
            {
                Debug.Log("[RateBox]: " + message);
            }
        }
    }
}
