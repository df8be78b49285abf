/*
 * When Detect fires, looks up the player's country from a web service and stores it as GDPR,
 * COPPA, OTHER or UNDEFINED. The service's URL and timeout come from the GameLocalSetting entry.
 * It then saves the user permissions and fires Complete. If detection is switched off, Complete
 * fires at once and no request is made. Only a parsed answer switches detection off, so empty or
 * unparsable replies store UNDEFINED and the request runs again on the next Detect.
 */
using System.Collections.Generic;

using Evrofen;
using DorvoRix;

using UnityEngine;

namespace MelriRa
{
    [Evrofen.ElementDefinition("Country Detector", "_MelriRa/Common/Utils", "detector current country")]
    public class CountryDetector : Element
    {
        #region Class
        [System.Serializable]
        class Country
        {
            public string name;
            public string code;
            public bool eu;
        }

        [System.Serializable]
        class Location
        {
            public int accuracy_radius;
            public double latitude;
            public double longitude;
            public string time_zone;	
        }

        [System.Serializable]
        class CountryData
        {
            public string city;
            public Country country;
            public Location location;
            public string ip;
        }
        #endregion

        public INPUT_POINT Detect = new INPUT_POINT();
        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        /// <summary>
        /// Country codes treated as COPPA. Contains compares strings exactly, so only the
        /// upper-case code from the response matches.
        /// </summary>
        private List<string> _coppaCountryCode = new List<string>()
        {
            "US"
        };

        public override void Constructor()
        {
            Detect.Handler = DetectHandler;
        }

        void DetectHandler()
        {
            // With detection off, the stored Country is left unchanged, but Complete still fires
            // so that downstream elements run.
            if (!Singleton<GameApp>.Instance.UserPermission.ContryDetectActive)
            {
                Complete.Execute();
                return;
            }

            // Both values are read again from the settings on every Detect.
            string url = SettingDB.Instance["GameLocalSetting"].GetParamterValue<string>("CountryDetectUrl");
            int timeout = SettingDB.Instance["GameLocalSetting"].GetParamterValue<int>("CountryDetectTimeout");

            // The callback receives the response body. A null or empty body counts as no answer
            // and gives UNDEFINED.
            Singleton<Network>.Instance.Request(url, (System.Action<float>)null, (data) =>
            {
                if (string.IsNullOrEmpty(data))
                {
                    Singleton<GameApp>.Instance.UserPermission.Country = GameApp.ContryTypeEnum.UNDEFINED;
                }
                else
                {
                    CountryData countryData = null;
                    try
                    {
                        countryData = (CountryData)JsonUtility.FromJson(data, typeof(CountryData));
                    }
                    catch (System.ArgumentException)
                    {
                        // A body that is not JSON, such as an error page, leaves countryData null.
                    }
                    if (countryData != null)
                    {
                        // Detection is switched off only here, after a parsed answer.
                        Singleton<GameApp>.Instance.UserPermission.ContryDetectActive = false;
                        // EU membership is checked before the COPPA list. For example, eu true
                        // gives GDPR whatever the code is, code "US" with eu false gives COPPA,
                        // and any other non-EU code gives OTHER.
                        if (countryData.country.eu)
                        {
                            Singleton<GameApp>.Instance.UserPermission.Country = GameApp.ContryTypeEnum.GDPR;
                        }
                        else if (_coppaCountryCode.Contains(countryData.country.code))
                        {
                            Singleton<GameApp>.Instance.UserPermission.Country = GameApp.ContryTypeEnum.COPPA;
                        }
                        else Singleton<GameApp>.Instance.UserPermission.Country = GameApp.ContryTypeEnum.OTHER;
                    }
                    else Singleton<GameApp>.Instance.UserPermission.Country = GameApp.ContryTypeEnum.UNDEFINED;
                }

                // Save runs on every outcome of the request, so both Country and the
                // ContryDetectActive flag are saved before Complete fires.
                Singleton<GameApp>.Instance.UserPermission.Save();
                Debug.LogFormat("[Country Detector]: {0}", Singleton<GameApp>.Instance.UserPermission.Country);
                Complete.Execute();
            }, TaskManager.TaskPriorityEnum.Default, timeout);
        }
    }
}
