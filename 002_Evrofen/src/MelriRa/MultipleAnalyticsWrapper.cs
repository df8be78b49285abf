/*
 * Sends analytics events to AppMetrica and GameAnalytics together, with the user id and attributes
 * also going to Unity Analytics. Initialize reads seven positional parameters, activates
 * AppMetrica, optionally initializes GameAnalytics and resumes the session. The wrapper counts as
 * initialized only once the AppMetrica object exists, so every send and session call is skipped
 * until then.
 */
using System.Collections.Generic;
using Evrofen;
using UnityEngine.Analytics;
using UnityEngine;

namespace MelriRa
{
    using GameAnalyticsSDK;

    public class MultipleAnalyticsWrapper : IAnalyticsWrapper
    {
        private IYandexAppMetrica _yandexMetrica;

        public bool IsInitialized
        {
            // An empty API key leaves _yandexMetrica null, so the wrapper stays uninitialized and
            // later calls return early even if GameAnalytics was initialized; Initialize may then
            // run again.
            get { return _yandexMetrica != null; }
        }

        public void Initialize(params object[] parameters)
        {
            if (IsInitialized) return;

            // Positional parameters must arrive in this order and with these types; a wrong type
            // or too few entries throws.
            string apiKey = (string) parameters[0];
            bool locationTracking = (bool)parameters[1];
            bool handleFirstActivationAsUpdate = (bool)parameters[2];
            int timeOutSession = (int) parameters[3];
            bool loggingEnabled = (bool) parameters[4];
            bool crashReports = (bool) parameters[5];
            bool gaSDK = (bool) parameters[6];
            
            YandexAppMetricaInitialize(apiKey, locationTracking, handleFirstActivationAsUpdate, timeOutSession, loggingEnabled, crashReports);

            if (gaSDK)
                GameAnalytics.Initialize();
            
            ResumeSession();
        }

        public void SendEvent(string message)
        {
            if (!IsInitialized) return;
            
            _yandexMetrica.ReportEvent(message);

            GameAnalytics.NewDesignEvent(message);
        }

        public void SendEvent(string message, string paramName, string paramValue, bool isHierarhy = false)
        {
            if (!IsInitialized) return;
            
            _yandexMetrica.ReportEvent(message, new Dictionary<string, object>()
            {
                {paramName, paramValue}
            });

            // GameAnalytics design event ids are joined with ':'; message level, param id, value 3
            // gives level:id:3 when hierarchical and level:3 otherwise, while AppMetrica gets the
            // name and value as a one-entry dictionary.
            if (isHierarhy)
                GameAnalytics.NewDesignEvent(StringExt.Fmt("{0}:{1}:{2}", message, paramName, paramValue));
            else
                GameAnalytics.NewDesignEvent(StringExt.Fmt("{0}:{1}", message, paramValue));
            
        }

        public void SendEvent(string message, string paramName, string stringValue, float numberValue, bool isHierarhy = false)
        {
            if (!IsInitialized) return;
            
            _yandexMetrica.ReportEvent(message, new Dictionary<string, object>()
            {
                {paramName, stringValue}
            });

            // Same ids as above, with numberValue attached to the GameAnalytics event; AppMetrica
            // receives only the string value.
            if (isHierarhy)
                GameAnalytics.NewDesignEvent(StringExt.Fmt("{0}:{1}:{2}", message, paramName, stringValue), numberValue);
            else
                GameAnalytics.NewDesignEvent(StringExt.Fmt("{0}:{1}", message, stringValue), numberValue);
        }

        public void SendEvent(string message, Dictionary<string, object> data)
        {
            if (!IsInitialized) return;
            
            // The dictionary goes only to AppMetrica; GameAnalytics gets the bare message.
            _yandexMetrica.ReportEvent(message, data);

            GameAnalytics.NewDesignEvent(message);
        }

        public void SendTransactionData(string productId, decimal price, string currency, string receipt, string signature)
        {
            if (!IsInitialized) return;

            // Price is sent in minor units: 1.99 becomes 199, and Decimal.ToInt32 truncates toward
            // zero, so 1.995 also gives 199; transactions go only to GameAnalytics.
            GameAnalytics.NewBusinessEventGooglePlay(currency, System.Decimal.ToInt32(price * 100m), string.Empty, productId, string.Empty, receipt, signature);
        }

        public void SendTransactionData(string productName, string cartType, string productId, decimal price, string currency, string receipt, string signature)
        {
            if (!IsInitialized) return;

            GameAnalytics.NewBusinessEventGooglePlay(currency, System.Decimal.ToInt32(price * 100m), productName, productId, cartType, receipt, signature);
        }

        public void SendUserId(string userId)
        {
            if (!IsInitialized) return;

            // The user id goes only to Unity Analytics.
            Analytics.SetUserId(userId);
        }

        public void SendUserAttribute(int gender, int birthYear)
        {
            if (!IsInitialized) return;
           
            // Analytics
            Analytics.SetUserGender((Gender) gender);
            Analytics.SetUserBirthYear(birthYear);

            // GA
            switch (gender)
            {
                // GameAnalytics gender maps 0 to male, 1 to female and 2 to undefined; any other
                // value leaves it unset there, while Unity Analytics still gets the raw number
                // cast to Gender.
                case 0:
                {
                    GameAnalytics.SetGender(GAGender.male);
                    break;
                }
                case 1:
                {
                    GameAnalytics.SetGender(GAGender.female);
                    break;
                }
                case 2:
                {
                    GameAnalytics.SetGender(GAGender.Undefined);
                    break;
                }
            }

            GameAnalytics.SetBirthYear(birthYear);
        }
        
        private void YandexAppMetricaInitialize(string apiKey, bool trackLocation, bool handleFirstActivationAsUpdate, int timeOutSession, bool loggingEnabled, bool crashReports)
        {
            if (string.IsNullOrEmpty(apiKey))
                return;
            
            // Always creates the Android implementation of the AppMetrica interface.
            _yandexMetrica = new YandexAppMetricaAndroid();
            
             var configuration = new YandexAppMetricaConfig(apiKey)
             {
                 LocationTracking = trackLocation,
                 SessionTimeout = timeOutSession,
                 Logs = loggingEnabled,
                 HandleFirstActivationAsUpdate = handleFirstActivationAsUpdate
             };

             // Crash forwarding is hooked to Unity's log stream before activation, and only when
             // crashReports is set.
             if (crashReports)
                Application.logMessageReceived += CrashReportsHandler;

             _yandexMetrica.ActivateWithConfiguration(configuration);
        }

        private void CrashReportsHandler(string condition, string stackTrace, LogType type)
        {
            // Only Exception, Error and Assert messages are reported as errors; Log and Warning
            // entries are ignored.
            if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert)
            {
                _yandexMetrica.ReportError(condition, stackTrace);
            }
        }
        
        public void ResumeSession()
        {
            // Both session calls do nothing before AppMetrica exists.
            if (!IsInitialized) return;

            _yandexMetrica.ResumeSession();
        }

        public void PauseSession()
        {
            if (!IsInitialized) return;

            _yandexMetrica.PauseSession();
        }
    }
}
