// Stand-in for the Android runtime-permission plug-in (AndroidPermissionsManager, AndroidPermissionCallback), which
// cannot be had here: there is no permission dialog on this host, so a permission counts as granted unless a test's own
// call denies it; the requests are recorded and answered at once through the callback.
using System;
using System.Collections.Generic;

public class AndroidPermissionCallback
{
    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        OnPermissionGrantedAction = onGrantedCallback;
        OnPermissionDeniedAction = onDeniedCallback;
    }

    public Action<string> OnPermissionGrantedAction;
    public Action<string> OnPermissionDeniedAction;
}

public static class AndroidPermissionsManager
{
    private static readonly HashSet<string> _denied = new HashSet<string>();

    /// <summary>Permissions requested, in order.</summary>
    public static readonly List<string> Requested = new List<string>();

    public static bool IsPermissionGranted(string permissionName)
    {
        return !_denied.Contains(permissionName);
    }

    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (var name in permissionNames)
        {
            Requested.Add(name);
            if (IsPermissionGranted(name))
            {
                callback?.OnPermissionGrantedAction?.Invoke(name);
            }
            else
            {
                callback?.OnPermissionDeniedAction?.Invoke(name);
            }
        }
    }

    /// <summary>Only a test calls this: the user grants or refuses this permission.</summary>
    internal static void SetGrantedForTest(string permissionName, bool granted)
    {
        if (granted)
        {
            _denied.Remove(permissionName);
        }
        else
        {
            _denied.Add(permissionName);
        }
    }

    /// <summary>Only a test calls this: every permission granted again and the requests forgotten.</summary>
    internal static void ResetForTest()
    {
        _denied.Clear();
        Requested.Clear();
    }
}
