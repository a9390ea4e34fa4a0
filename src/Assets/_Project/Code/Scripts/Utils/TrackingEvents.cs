/*
 * Sends analytics events and screen views through GoogleAnalyticsV4.instance and logs the outcome.
 * Any exception from the call, including one from a missing instance, is caught and logged as an
 * error, so it never reaches the caller.
 */
using UnityEngine;

namespace Assets._Project.Code.Scripts.Utils {

    public class TrackingEvents {

        public static void Track(string[] reference, string label = "", long value = 0) {

            // reference needs at least two entries; these reads sit outside the try, so a shorter
            // array throws to the caller.
            string category = reference[0];
            string action = reference[1];
            string lbl = label;

            try
            {
                GoogleAnalyticsV4.instance.LogEvent(category, action, lbl, value);
                Debug.Log("[Tracking Event] Success"+ " : " + category + ", " + action + ", " + lbl + ", " + value);
            }
            catch
            {
                Debug.Log("[Tracking Event] Error" + " : " + category + ", " + action + ", " + lbl + ", " + value);
            }
        }

        public static void TrackScene(string sceneName)
        {
            try
            {
                GoogleAnalyticsV4.instance.LogScreen(sceneName);
                Debug.Log("[Tracking Screen] Success" + " : " + sceneName);
            }
            catch
            {
                Debug.Log("[Tracking Screen] Error" + " : " + sceneName);
            }
        }

    }
}
