/*
 * Builds the point dictionaries that the set/get bases return from GetInputPoints and
 * GetOutputPoints, leaving out one side of points according to the flag.
 */
using System.Collections.Generic;

namespace Evrofen.Elements
{
    /// <summary>
    /// The points that the set/get bases show for their HideFlag: HideSet hides the set points,
    /// HideGet the get points.
    /// </summary>
    public static class SetGetPoints
    {
        public static Dictionary<string, object> Inputs(HideSetGetFlags flag, object setExternal, object setInternal, object get)
        {
            var points = new Dictionary<string, object>();
            // Tested with != so None keeps both groups: HideSet drops SetExternal and SetInternal,
            // HideGet drops Get.
            if (flag != HideSetGetFlags.HideSet)
            {
                points.Add("SetExternal", setExternal);
                points.Add("SetInternal", setInternal);
            }
            if (flag != HideSetGetFlags.HideGet)
            {
                points.Add("Get", get);
            }
            return points;
        }

        public static Dictionary<string, object> Outputs(HideSetGetFlags flag, object completeSet, object returnValue)
        {
            // The keys match the point field names used by the set/get bases.
            var points = new Dictionary<string, object>();
            if (flag != HideSetGetFlags.HideSet)
            {
                points.Add("CompleteSet", completeSet);
            }
            if (flag != HideSetGetFlags.HideGet)
            {
                points.Add("ReturnValue", returnValue);
            }
            return points;
        }
    }
}
