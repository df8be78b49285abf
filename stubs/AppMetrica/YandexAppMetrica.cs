// Stand-in for the Yandex AppMetrica Unity plug-in (IYandexAppMetrica, YandexAppMetricaAndroid,
// YandexAppMetricaConfig), which cannot be had here: no data leaves the machine; the configuration, sessions and the
// events and errors reported after activation are kept in public static lists a test can read, and the events are logged.
using System.Collections.Generic;
using System.Linq;

public interface IYandexAppMetrica
{
    void ActivateWithConfiguration(YandexAppMetricaConfig config);
    void ReportEvent(string message);
    void ReportEvent(string message, Dictionary<string, object> parameters);
    void ReportError(string condition, string stackTrace);
    void ResumeSession();
    void PauseSession();
}

public class YandexAppMetricaConfig
{
    public YandexAppMetricaConfig(string apiKey)
    {
        ApiKey = apiKey;
    }

    public string ApiKey { get; private set; }
    public bool? LocationTracking { get; set; }
    public int? SessionTimeout { get; set; }
    public bool? Logs { get; set; }
    public bool? HandleFirstActivationAsUpdate { get; set; }
}

/// <summary>One report as the game sent it: an event (name, parameters) or an error (condition, stack trace).</summary>
public class YandexAppMetricaReport
{
    public bool IsError;
    public string Name;
    public Dictionary<string, object> Parameters;
    public string StackTrace;
}

public class YandexAppMetricaAndroid : IYandexAppMetrica
{
    /// <summary>The configuration of the last activation (null before one).</summary>
    public static YandexAppMetricaConfig ActiveConfig { get; private set; }

    /// <summary>Whether a session is running (it starts with the activation).</summary>
    public static bool SessionActive { get; private set; }

    /// <summary>Events and errors reported after activation, in order (those before it are dropped).</summary>
    public static readonly List<YandexAppMetricaReport> Reports = new List<YandexAppMetricaReport>();

    public void ActivateWithConfiguration(YandexAppMetricaConfig config)
    {
        ActiveConfig = config;
        SessionActive = true;
    }

    public void ReportEvent(string message)
    {
        ReportEvent(message, null);
    }

    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        Record(new YandexAppMetricaReport { Name = message, Parameters = parameters == null ? null : new Dictionary<string, object>(parameters) });
        if (ActiveConfig != null)
        {
            UnityEngine.Debug.Log("[AppMetrica] " + message + (parameters == null ? "" : " (" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + ")"));
        }
    }

    public void ReportError(string condition, string stackTrace)
    {
        Record(new YandexAppMetricaReport { IsError = true, Name = condition, StackTrace = stackTrace });
    }

    public void ResumeSession()
    {
        if (ActiveConfig != null)
        {
            SessionActive = true;
        }
    }

    public void PauseSession()
    {
        SessionActive = false;
    }

    /// <summary>Only a test calls this: forgets everything reported, as at a fresh start of the app.</summary>
    internal static void ResetForTest()
    {
        ActiveConfig = null;
        SessionActive = false;
        Reports.Clear();
    }

    private static void Record(YandexAppMetricaReport report)
    {
        if (ActiveConfig == null)
        {
            return;
        }
        Reports.Add(report);
    }
}
