/*
 * Sends custom events through Unity Analytics and logs whether each was accepted. On Awake, after
 * the base setup, it reports a startup event that carries the system language, and other code can
 * call SendCustomEvent with its own name and parameters.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System.Linq;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    protected override void Awake()
    {
        base.Awake();

        // The startup event has a single parameter, the name of the system language enum value,
        // such as "English".
        string analyticsEvent = "BootstrapStartup";
        Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
        analyticsParameters.Add("CurrentLanguage", Application.systemLanguage.ToString());

        SendCustomEvent(analyticsEvent, analyticsParameters);
    }

    public void SendCustomEvent(string eventName, IDictionary<string, object> data)
    {
        AnalyticsResult result = Analytics.CustomEvent(eventName, data);

        // Any result other than Ok is logged as a warning with that result, and the method returns
        // before the success log.
        if (result != AnalyticsResult.Ok)
        {
            Debug.LogWarningFormat("AnalyticsManager.SendCustomEvent() - Failed sending event: {0} - {1}.", eventName, result);
            return;
        }

        // Null data is allowed and is logged with the event name only.
        if (data != null)
        {
            // Folds every pair into a "key - value" line, so CurrentLanguage/English gives
            // "CurrentLanguage - English \n".
            var dataText = data.Aggregate(string.Empty, (current, dictElement) => current + string.Format("{0} - {1} \n", dictElement.Key, dictElement.Value));
            Debug.LogFormat("AnalyticsManager.SendCustomEvent() - Success sending event: {0} - Data: {1}", eventName, dataText);
        }
        else
            Debug.LogFormat("AnalyticsManager.SendCustomEvent() - Success sending {0}.", eventName);
    }
}
