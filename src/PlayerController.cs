using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {

	/// <summary>
	/// Applied once per jump as a force, so the jump height depends on the Rigidbody2D mass as well
	/// as this value.
	/// </summary>
	public float JumpSpeed = 500;
	public GameObject deathFX;
	public float maxSpeed;

	[HideInInspector]
	public bool facingRight = true;
	private Animator anim;
	private bool dead;
	/// <summary>
	/// Offsets from the transform to the two ground-check points. groundDistance lowers both
	/// points, and leftDistance and rightDistance shift them sideways.
	/// </summary>
	public float groundDistance;
	public float leftDistance;
	public float rightDistance;
	private float horizontal;

	/// <summary>
	/// Horizontal input set from outside. Update copies it into horizontal unless the player is
	/// dead.
	/// </summary>
	public float touchMovement = 0;

	public LayerMask groundLayers;

	public bool grounded;

	private Vector3 spawnPoint;

	public static bool inGame = false;

	// Use this for initialization
	void Start () {
		spawnPoint = transform.position;

		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
		// The player counts as grounded if either 0.3-radius circle touches a ground layer, so
		// standing on a ledge with one side still counts.
		grounded = Physics2D.OverlapCircle(new Vector2(transform.position.x - leftDistance, transform.position.y - groundDistance), 0.3f, groundLayers) || Physics2D.OverlapCircle(new Vector2(transform.position.x + rightDistance, transform.position.y - groundDistance), 0.3f, groundLayers);

		anim.SetBool("Grounded", grounded);

		if(!dead)
		{
		SetMovement(new Vector2(touchMovement, 0f));
		}
		else
		{
		// While dead, horizontal is zeroed so FixedUpdate stops sideways motion and the Speed
		// parameter drops to zero.
		SetMovement(new Vector2(0f, 0f));
		}

		anim.SetFloat("Speed", Mathf.Abs(horizontal));

		// Flips only when moving against the current facing. Zero input keeps the facing as it is.
		if(horizontal > 0 && !facingRight)
		{
			Flip();
		}
		else if(horizontal < 0 && facingRight)
		{
			Flip();
		}

		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
		{
			Jump();
		}
	}
	
	public void Jump()
	{
		if(grounded)
		{
			GetComponent<Rigidbody2D>().AddForce(Vector3.up * JumpSpeed);
		}
		
	}

	void FixedUpdate()
	{
		// Replaces x velocity every physics step but keeps y, so gravity and jumps still act. For
		// example, horizontal 1 with maxSpeed 5 gives 5 units per second.
		GetComponent<Rigidbody2D>().velocity = new Vector2(horizontal * maxSpeed, GetComponent<Rigidbody2D>().velocity.y);
	}

	public void SetMovement(Vector2 vector)
	{
		horizontal = vector.x;
	}

	private void Flip()
	{
		facingRight = !facingRight;
		Vector3 theScale = transform.localScale;
		// Negating x scale mirrors the sprite along with its child objects.
		theScale.x *= -1;
		transform.localScale =  theScale;
	}
	
	public void Die()
	{
		StartCoroutine("Death");
	}

	IEnumerator Death()
	{
		dead = true;

		GameObject deathFXObj = (GameObject)Instantiate(deathFX, transform.position, transform.rotation);
		
		// The effect object is removed when its particle duration ends.
		Destroy(deathFXObj, deathFXObj.GetComponent<ParticleSystem>().duration);
		
		GetComponent<SpriteRenderer>().enabled = false;

		// The player stays hidden and motionless for two seconds before returning to the position
		// recorded in Start.
		yield return new WaitForSeconds(2f);

		transform.position = spawnPoint;

		// z -10 keeps the camera in front of the 2D scene.
		Camera.main.transform.position = new Vector3(spawnPoint.x, spawnPoint.y, -10f);

		GetComponent<SpriteRenderer>().enabled = true;
		
		dead = false;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if(coll.gameObject.tag == "Spikes")
		{
			Die();
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		// Draws the same circles as the ground check; keep radius and offsets matching Update.
		Gizmos.DrawWireSphere(new Vector2(transform.position.x - leftDistance, transform.position.y - groundDistance), 0.3f);

		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(new Vector2(transform.position.x + rightDistance, transform.position.y - groundDistance), 0.3f);
	}
}
