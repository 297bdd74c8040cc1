/*
 * Shows one of three background sets, sunny, cave or snowy, and crossfades between them as
 * triggers report the player's position. While firstTime is true, the first stay event for a new
 * type switches sets instantly and clears firstTime. From then on only enter events act: they set
 * startChange, and FixedUpdate fades the new set in and the others out over duration seconds. Each
 * listed object must carry a background component.
 */
using System.Collections.Generic;
using UnityEngine;

public class triggerBackgroundChange : MonoBehaviour
{
    public enum sceneTypes
    {
        None,
        Sunny,
        Cave,
        Snowy
    };

    public List<GameObject> sunnybackgrounds = new List<GameObject>();

    public List<GameObject> cavebackgrounds = new List<GameObject>();

    public List<GameObject> snowybackgrounds= new List<GameObject>();

    public GameObject player;

    /// <summary>
    /// If this is cleared in the inspector, stay events are ignored and the first enter starts a
    /// crossfade.
    /// </summary>
    public bool firstTime = true;

    sceneTypes activeScene;

    /// <summary>
    /// Type that is shown or being faded in; it starts at None.
    /// </summary>
    sceneTypes currentActiveScene;

    bool startChange = false;

    /// <summary>
    /// -1 marks that no fade timer is running.
    /// </summary>
    float start = -1;

    float current;

    float duration = 3;

    void Start()
    {

    }

    public void onBackgroundStay(sceneTypes type, Collider2D collision)
    {
        if (firstTime == false)
            return;

        if (currentActiveScene == type)
        {
            return;
        }

        currentActiveScene = type;

        firstTime = false;

        if (type == sceneTypes.Sunny)
        {
            setSceneVisibility(false, snowybackgrounds);
            setSceneVisibility(false, cavebackgrounds);

            setSceneVisibility(true, sunnybackgrounds);
        }
        else if (type == sceneTypes.Cave)
        {
            setSceneVisibility(false, snowybackgrounds);
            setSceneVisibility(true, cavebackgrounds);
            setSceneVisibility(false, sunnybackgrounds);
        }
        else if (type == sceneTypes.Snowy)
        {
            setSceneVisibility(true, snowybackgrounds);
            setSceneVisibility(false, cavebackgrounds);
            setSceneVisibility(false, sunnybackgrounds);
        }
    }

    public void onBackgroundEnter(sceneTypes type, Collider2D collision)
    {
        if (firstTime == true)
            return;

        if (currentActiveScene == type)
        {
            return;
        }

        currentActiveScene = type;

        // start is not reset here, so an enter during a fade retargets it without restarting the
        // timer, and the new set's alpha jumps to the elapsed fraction.
        startChange = true;
    }

    void FixedUpdate()
    {
        if (startChange == false)
            return;

        if (start == -1)
            start = Time.time;

        current = Time.time - start;

        // Linear ramps: at 1.5 s of 3, rem = 0.5 for the outgoing sets and perc = 0.5 for the
        // incoming one.
        float rem = (duration - current) / duration;
        float perc = current / duration;

        bool finish = false;

        // The last step pins the alphas to 1 and 0 and resets the timer, so the next change starts
        // from zero.
        if (current >= duration)
        {
            start = -1;
            current = 0;

            perc = 1;
            rem = 0;
            startChange = false;

            finish = true;
        }

        if (currentActiveScene == sceneTypes.Sunny)
        {
            setSceneVisibility(true, sunnybackgrounds);
            setSceneAlpha(rem, snowybackgrounds);
            setSceneAlpha(rem, cavebackgrounds);
            setSceneAlpha(perc, sunnybackgrounds);

            // Outgoing sets are hidden only after their alpha reaches 0.
            if (finish == true)
            {
                setSceneVisibility(false, cavebackgrounds);
                setSceneVisibility(false, snowybackgrounds);
            }
        }
        else if (currentActiveScene == sceneTypes.Cave)
        {
            setSceneVisibility(true, cavebackgrounds);
            setSceneAlpha(rem, snowybackgrounds);
            setSceneAlpha(rem, sunnybackgrounds);
            setSceneAlpha(perc, cavebackgrounds);

            if (finish == true)
            {
                setSceneVisibility(false, snowybackgrounds);
                setSceneVisibility(false, sunnybackgrounds);
            }
        }
        else if (currentActiveScene == sceneTypes.Snowy)
        {
            setSceneVisibility(true, snowybackgrounds);
            setSceneAlpha(perc, snowybackgrounds);
            setSceneAlpha(rem, cavebackgrounds);
            setSceneAlpha(rem, sunnybackgrounds);

            if (finish == true)
            {
                setSceneVisibility(false, cavebackgrounds);
                setSceneVisibility(false, sunnybackgrounds);
            }
        }
    }

    /// <summary>
    /// Every element needs a background component; a missing one makes this loop throw.
    /// </summary>
    void setSceneAlpha(float alpha, List<GameObject> collection)
    {
        for (int i = 0; i < collection.Count; i++)
        {
            collection[i].GetComponent<background>().setAlpha(alpha);
        }
    }

    void setSceneVisibility(bool visible, List<GameObject> collection)
    {
        for (int i = 0; i < collection.Count; i++)
        {
            collection[i].GetComponent<background>().setVisible(visible);
        }
    }
}
