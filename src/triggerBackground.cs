/*
 * Passes every 2D trigger enter and stay on this object to the manager, together with
 * targetBackground; it does not filter colliders.
 */
using UnityEngine;

public class triggerBackground : MonoBehaviour {
    public triggerBackgroundChange manager;
    public triggerBackgroundChange.sceneTypes targetBackground;

    void OnTriggerStay2D(Collider2D collision)
    {
        manager.onBackgroundStay(targetBackground, collision);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        manager.onBackgroundEnter(targetBackground, collision);
    }
}
