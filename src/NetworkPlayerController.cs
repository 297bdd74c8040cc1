/*
 * Moves a remote player by interpolating between buffered network positions over fixed steps, and
 * sets its facing and its moving and grounded animation flags from how it moved. AddPositionUpdate
 * fills the buffer, and once it holds bufferLength points, FixedUpdate moves from one point to the
 * next over step_per_network_rate fixed steps, then advances the buffer or locks again when it
 * runs short.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class NetworkPlayerController : MonoBehaviour
{

    private Vector2 from = Vector2.zero;
    private Vector2 to = Vector2.zero;
    private List<Vector2> positionBuffer = new List<Vector2>();

    private bool lockedstate = true;
    private bool firsttime = true;
    private Vector3 lastPosition;
    public LayerMask groundLayers;
    private int currentStep = 0;
    private int bufferLength = 4;
    private int totalsteps = 0;
    private int fixed_steps = 0;

    private float step_per_network_rate;
    private Animator anim;
    public UnityEngine.UI.Text nameText;
    public SpriteRenderer headSprite;
    public Sprite[] faces;
    private Vector3 lastknownscale = Vector3.zero;


    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        headSprite.sprite = faces[UnityEngine.Random.Range(0, faces.Length)];
		headSprite.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0.7f);
		anim.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0.7f);
    }

    //add new position updates to the buffer
    public void AddPositionUpdate(Vector2 v, float playerrate)
    {
        // Fixed steps per network update: a rate of 0.1 s with fixedDeltaTime 0.02 gives 5.
        step_per_network_rate = Mathf.Round(playerrate / Time.fixedDeltaTime);
        positionBuffer.Add(v);
        if (positionBuffer.Count >= bufferLength)
        {
            if (lockedstate)
            {
                from = to;
                // After a relock, movement resumes from the last target toward the second buffered
                // point.
                to = positionBuffer[1];
            }
            lockedstate = false;
            if (firsttime)
            {
                from = positionBuffer[0];
                to = positionBuffer[1];
                firsttime = false;
            }
        }
    }

    void FixedUpdate()
    {
        // Facing follows horizontal motion, and with no x change the previous scale is kept.
        if (transform.position.x == lastPosition.x)
        {
            transform.localScale = lastknownscale;
        }
        else if (transform.position.x < lastPosition.x)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        lastknownscale = transform.localScale;

        //player is running or on the floor
        if (lastPosition != this.transform.position)
        {
            anim.SetBool("Moving", true);
        }
        else
        {
            anim.SetBool("Moving", false);
        }

        lastPosition = this.transform.position;
        bool isgrounded = Physics2D.OverlapCircle(new Vector2(transform.position.x, transform.position.y - GetComponent<Renderer>().bounds.extents.y), 0.3f, groundLayers);
        anim.SetBool("Grounded", isgrounded);


        if (lockedstate)
        {
            return;
        }

        // The fraction works out to currentStep over the step count, so step 2 of 5 gives 0.4.
        // With currentStep 0 it is zero, which places the player at from.
        transform.position = Vector3.Lerp(from, to, 1 / (step_per_network_rate / currentStep));
        totalsteps++;

        //do interpolation
        if (currentStep == step_per_network_rate)
        {
            currentStep = 0;
            //something went wrong, catch up
            if (positionBuffer.Count > (bufferLength + 2))
            {
                // Drops the oldest points after the head: with 9 buffered and bufferLength 4, 3
                // are removed, leaving 6.
                positionBuffer.RemoveRange(1, positionBuffer.Count - bufferLength - 2);
            }

            // With fewer than three points there is no next target, so movement halts until the
            // buffer again holds bufferLength points.
            if (positionBuffer.Count < 3)
            {
                lockedstate = true;
            }
            else
            {
                from = to;
                to = positionBuffer[2];
                positionBuffer.RemoveAt(0);
            }
        }
        currentStep++;
    }
}
