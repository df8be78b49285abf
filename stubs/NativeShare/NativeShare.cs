// Stand-in for the NativeShare plug-in (NativeShare), which cannot be had here: there is no share sheet on this host;
// each share is logged and recorded (title and text) where a test can read it.
using System.Collections.Generic;

public class NativeShare
{
    /// <summary>Shares made, in order, as (title, text).</summary>
    public static readonly List<KeyValuePair<string, string>> Shared = new List<KeyValuePair<string, string>>();

    private string _title = string.Empty;
    private string _text = string.Empty;

    public NativeShare SetTitle(string title)
    {
        _title = title;
        return this;
    }

    public NativeShare SetText(string text)
    {
        _text = text;
        return this;
    }

    public void Share()
    {
        Shared.Add(new KeyValuePair<string, string>(_title, _text));
        UnityEngine.Debug.Log("[NativeShare] Share " + _title + ": " + _text);
    }
}
