/*
 * Forwards user gender and birth year to Unity Analytics. Each input sends its value as soon as it
 * arrives, then executes the shared Complete output on success or logs the element's name and
 * result on failure.
 */
using DorvoRix;
using UnityEngine;
using UnityEngine.Analytics;

namespace Evrofen.Elements
{
    [ElementDefinition(Name = "UnityAnalyticsUserAttributes", Path = "Mobile", Tooltip = "Unity analytics send user attributes", Color = "#00FF86FF")]
    public class UnityAnalyticsUserAttributesElement : Element
    {
        [Tooltip("0 - Male; 1 - Female")]
        public INPUT_POINT<int> SendUserGender = new INPUT_POINT<int>();
        [Tooltip("Must be 4-digit year format only")]
        public INPUT_POINT<int> SendUserBirthYear = new INPUT_POINT<int>();

        public OUTPUT_POINT Complete = new OUTPUT_POINT();

        public override void Constructor()
        {
            SendUserGender.Handler = SendUserGenderHandler;
            SendUserBirthYear.Handler = SendUserBirthYearHandler;
        }

        private void SendUserGenderHandler(int value)
        {
            // The int is cast to Gender without a range check, so a value outside the enum's
            // members is passed through as is.
            AnalyticsResult result = UnityEngine.Analytics.Analytics.SetUserGender((Gender)value);
            if (result == AnalyticsResult.Ok)
            {
                Complete.Execute();
            }
            else
            {
                Debug.LogFormat("[Evrofen VS]: error send user attributes (Gender). Element[{0}], Result[{1}]", name, result);
            }
        }

        private void SendUserBirthYearHandler(int value)
        {
            // The year goes to SetUserBirthYear unchanged; both inputs share Complete, so it does
            // not tell which attribute succeeded.
            AnalyticsResult result = UnityEngine.Analytics.Analytics.SetUserBirthYear(value);
            if (result == AnalyticsResult.Ok)
            {
                Complete.Execute();
            }
            else
            {
                Debug.LogFormat("[Evrofen VS]: error send user attributes (BirthYear). Element[{0}], Result[{1}]", name, result);
            }
        }
    }
}
