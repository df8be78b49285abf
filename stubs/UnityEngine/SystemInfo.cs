// Stand-in for UnityEngine.SystemInfo (the Unity engine is not available here): the device that the host plays. Like
// Application.platform (Android), it describes an Android device, in Unity's Android formats, whose values the host
// may set; the defaults name this machine.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>Unity's Android form: "Android OS version / API-level (build)".</summary>
        public static string operatingSystem { get; set; } = "Android OS 10 / API-29 (" + RuntimeInformation.OSDescription + ")";

        public static string deviceModel { get; set; } = Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")";
    }
}
