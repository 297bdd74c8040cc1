// Stand-in for Google's analytics plug-in (GoogleAnalyticsV3), a service that is not rebuilt:
// an empty component that TrollFaceGoogleAnalytics only holds.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
}
