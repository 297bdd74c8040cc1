/*
 * Holds an inspector-assigned GoogleAnalyticsV3 reference; the class adds no behaviour of its own.
 */
using UnityEngine;

public class TrollFaceGoogleAnalytics : MonoBehaviour {
    public GoogleAnalyticsV3 analytics;
}
