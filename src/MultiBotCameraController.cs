/*
 * Makes a 2D orthographic camera follow a shared static player Transform once per physics step,
 * using a small state machine. Start snaps onto the player. Free eases the zoom and height,
 * Following leads ahead of a fast player and may widen the view, and Cooldown eases back before
 * returning to Free. FollowingStart and CooldownStart each last one step, only to stamp a timer.
 * Every state's height target is yStart: the player's y plus an offset banded by height, refreshed
 * while grounded or after 0.4 s airborne. The player must carry PlayerController and Rigidbody2D
 * components.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MultiBotCameraController : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance follows the same target; FixedUpdate does nothing while it is
    /// null.
    /// </summary>
    public static Transform player;

    public Vector2 focusOffset;
    float startFollowingTime;

    float startVelocityDir;

    enum states
    {
        Start,
        Free,
        Following,
        FollowingStart,
        Cooldown,
        CooldownStart
    };

    enum ystates
    {
        Fixed,
        Following
    };

    /// <summary>
    /// Target orthographic size while following a player moving faster than 10 units/s
    /// horizontally.
    /// </summary>
    public float zoomIn = 11;
    /// <summary>
    /// Rest orthographic size, captured from the camera in Start; Free and Cooldown ease back to
    /// it.
    /// </summary>
    float zoomStart = -1;

    /// <summary>
    /// Defaults to Start, the enum's first value, so the first step that has a player snaps the
    /// camera.
    /// </summary>
    states currentState;
    ystates currentYState = ystates.Fixed;

    bool playerGrounded = false;
    public float notGroundedDuration;
    public float groundedStart;

    bool lockedY = true;

    float yOffset = 3;
    float yStart = -1;

    float previousY = -9999;

    void Start()
    {
        zoomStart = GetComponent<Camera>().orthographicSize;
    }

    void FixedUpdate()
    {
        if (player != null)
        {
            // Higher players get a smaller offset: at y = 3 the offset is 0, so yStart = 3; at y =
            // -2 it is 3, so yStart = 1.
            if (player.transform.position.y > 4)
            {
                yOffset = -1;
            }
            else if (player.transform.position.y > 2)
            {
                yOffset = 0;
            }
            else if (player.transform.position.y >= 0)
            {
                yOffset = 2f;
            }
            else
            {
                yOffset = 3;
            }

            playerGrounded = false;

            // While grounded, groundedStart and yStart refresh every step; notGroundedDuration
            // keeps its last value until the player leaves the ground again.
            if (player.transform.gameObject.GetComponent<PlayerController>().grounded)
            {
                groundedStart = Time.time;
                yStart = player.transform.position.y + yOffset;
                playerGrounded = true;
            }
            else
            {
                notGroundedDuration = Time.time - groundedStart;
            }

            

            // After 0.4 s in the air, yStart tracks the player's height each step, so the states
            // that ease toward yStart follow long jumps and falls.
            if (notGroundedDuration > 0.4f)
            {
                yStart = player.transform.position.y + yOffset;
            }

            previousY = player.transform.position.y;

            // Runs once: places the camera on the player at yStart and z -10 with no easing.
            if (currentState == states.Start)
            {
                yStart = player.transform.position.y + yOffset;
                transform.position = new Vector3(player.transform.position.x, yStart, -10);
                Debug.Log("set state => free");
                currentState = states.Free;
            }
            else if (currentState == states.Free)
            {
                Vector3 delta = player.transform.position - transform.position;

                // Inside FixedUpdate, Time.deltaTime equals the fixed step, so with 0.02 s each
                // step closes 6% of the gap to zoomStart.
                GetComponent<Camera>().orthographicSize = Mathf.Lerp(GetComponent<Camera>().orthographicSize, zoomStart, Time.deltaTime * 3);

                // Horizontal drift past 3.5 units hands control to following, and the return skips
                // the height ease for this step.
                if (delta.x > 3.5f || delta.x < -3.5f)
                {
                    currentState = states.FollowingStart;
                    return;
                }

                // && binds before ||, so height holds when the player is over 1.5 above, or over
                // 1.5 below while airborne.
                if (delta.y > 1.5f || delta.y < -1.5f && !playerGrounded)
                {
                    return;
                }

                // x stays put; only the height eases toward yStart.
                if (playerGrounded)
                {
                    transform.position = Vector3.Lerp(transform.position, new Vector3(this.transform.position.x, yStart, -10), Time.deltaTime * 2.5f);
                }
            }
            else if (currentState == states.FollowingStart)
            {
                // One-step state that stamps the follow start time used by the 1 s zoom delay.
                currentState = states.Following;
                startFollowingTime = Time.time;
            }
            else if (currentState == states.Following)
            {
                // Zero horizontal velocity counts as moving right.
                float dir = player.gameObject.GetComponent<Rigidbody2D>().velocity.x >= 0 ? 1 : -1;

                float duration = Mathf.Min(3, Time.time - startFollowingTime);

                // Both velocity components strictly inside ±5 end following through CooldownStart,
                // before any easing this step.
                if (player.gameObject.GetComponent<Rigidbody2D>().velocity.x < 5)
                {
                    if (player.gameObject.GetComponent<Rigidbody2D>().velocity.x > -5)
                    {
                        if (player.gameObject.GetComponent<Rigidbody2D>().velocity.y < 5)
                        {
                            if (player.gameObject.GetComponent<Rigidbody2D>().velocity.y > -5)
                            {
                                currentState = states.CooldownStart;
                                return;
                            }
                        }
                    }
                }

                float zoomValue = zoomStart;
                float zoomSpeed = Time.deltaTime * 4.5f;

                // The zoom-out to zoomIn applies only after 1 s of following and when |vx| is
                // above 10. Otherwise it eases back to the rest size.
                if (duration > 1)
                {
                    if (player.gameObject.GetComponent<Rigidbody2D>().velocity.x > 10 || player.gameObject.GetComponent<Rigidbody2D>().velocity.x < -10)
                    {
                        zoomValue = zoomIn;
                    }
                }

                GetComponent<Camera>().orthographicSize = Mathf.Lerp(GetComponent<Camera>().orthographicSize, zoomValue, zoomSpeed);
                // Leads the player by 3.5 units in the movement direction at yStart; z goes to
                // -zoomValue rather than the -10 used elsewhere.
                transform.position = Vector3.Lerp(transform.position, new Vector3(player.position.x + 3.5f * dir, yStart, -zoomValue), zoomSpeed);

                Vector3 delta = player.transform.position - transform.position;

                // Ends in Free only when within 2 units horizontally with |vx| under 5, which is
                // reachable here only while |vy| is 5 or more.
                if (delta.x < 2 && delta.x > -2)
                {
                    if (player.gameObject.GetComponent<Rigidbody2D>().velocity.x < 5)
                    {
                        if (player.gameObject.GetComponent<Rigidbody2D>().velocity.x > -5)
                        {
                            currentState = states.Free;
                        }
                    }
                }
            }
            else if (currentState == states.CooldownStart)
            {
                currentState = states.Cooldown;
                startFollowingTime = Time.time;
                startVelocityDir = player.gameObject.GetComponent<Rigidbody2D>().velocity.x >= 0 ? 1 : -1;
            }
            else if (currentState == states.Cooldown)
            {
                float duration = Mathf.Min(3, Time.time - startFollowingTime);

                GetComponent<Camera>().orthographicSize = Mathf.Lerp(GetComponent<Camera>().orthographicSize, zoomStart, Time.deltaTime * 3);
                transform.position = Vector3.Lerp(transform.position, new Vector3(player.transform.position.x, yStart, -10), Time.deltaTime * 3);

                Vector3 delta = player.transform.position - transform.position;

                // Fast horizontal motion resumes following; otherwise Free comes after 3 s or once
                // the player is within 1 unit horizontally.
                if (player.gameObject.GetComponent<Rigidbody2D>().velocity.x > 5 || player.gameObject.GetComponent<Rigidbody2D>().velocity.x < -5)
                {
                    currentState = states.FollowingStart;
                }
                else if (duration >= 3 || delta.x < 1 && delta.x > -1)
                {
                    currentState = states.Free;
                }
            }
        }
    }
}
