/*
 * A physics body linked to a Character. The camera follows it except during puzzle-pipe travel,
 * and it faces its velocity while airborne. When its Rigidbody2D sleeps outside a pipe, it calls
 * Character.Jump at its position and destroys itself; OnDestroy then returns the camera to the
 * character. PuzzlePipeTeleport reads the exit stored by PipeEnter, so the two must be called in
 * that order. PauseToggle saves the velocity when freezing and restores it when resuming.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {

	private Animator animator;

	private Vector2 pauseVelocity;

    public Camera mainCamera;
    /// <summary>
    /// This must be assigned before Start, which reads the camera from it.
    /// </summary>
    public GameObject character { get; internal set; } // Our hero

    private GameObject puzzlePipeExit;
    private bool puzzlePipeTravel;

	// Use this for initialization
	void Start () {        
        mainCamera = character.GetComponent<Character> ().mainCamera;

        animator = GetComponent<Animator> ();

	}

    /// <summary>
    /// It is cleared on any collision and set again when contact ends, so the body turns only while
    /// it has no contact.
    /// </summary>
    private bool rotate = true;

	// Update is called once per frame
	void Update () {        
        if (!puzzlePipeTravel) {
            // The camera takes this body's x and y but keeps its own z.
            mainCamera.transform.position = new Vector3(transform.position.x, transform.position.y, mainCamera.transform.position.z);
        }
	}

    internal void PipeEnter(GameObject exit)
    {
        puzzlePipeExit = exit;

        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        GetComponent<Rigidbody2D>().Sleep();

        // This flag stops the camera following and keeps FixedUpdate from treating the sleeping
        // body as having come to rest.
        puzzlePipeTravel = true;
    }

    internal void PauseToggle(float animationSpeed)
    {
        // A speed of 0 freezes, any other value resumes and restores the saved velocity.
        animator.SetFloat("animation_speed", animationSpeed);
        if (animationSpeed == 0)
        {
            pauseVelocity = GetComponent<Rigidbody2D>().velocity;
            GetComponent<Rigidbody2D>().Sleep();
        } else
        {
            GetComponent<Rigidbody2D>().WakeUp();
            GetComponent<Rigidbody2D>().velocity = pauseVelocity;
        }
    }

    internal void PuzzlePipeTeleport()
    {
        transform.position = puzzlePipeExit.transform.position;
        GetComponent<Rigidbody2D>().WakeUp();
        puzzlePipeTravel = false;
    }

    void FixedUpdate() {
        LevelController levelController = Object.FindObjectOfType<LevelController>();
        // While paused nothing below runs, so the sleep from PauseToggle does not trigger Jump.
        if (levelController.Paused)
        {
            return;
        }
            

        Vector3 v = GetComponent<Rigidbody2D>().velocity;
        if (v.magnitude > 1.5) {
            animator.SetTrigger ("airborne");
        }

        if (rotate && v.magnitude > 1.5) {
            // For example, a velocity of (0, 2) gives 90 degrees, pointing the body's x axis
            // upward.
            float angle =Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        if (!rotate) {
            transform.rotation = Quaternion.identity;
        }

        // If the character is gone, this body is removed too.
        if (character == null) {
            Destroy (gameObject);
            return;
        }

		Character characterScript = character.GetComponent<Character> ();

		Rigidbody2D rb = GetComponent<Rigidbody2D> ();

		// A sleeping body outside a pipe has come to rest. The character jumps from its x and y
		// with z 0, and destroying this body resets the camera through OnDestroy.
		if (rb.IsSleeping () && !puzzlePipeTravel) {
			characterScript.Jump (new Vector3 (transform.position.x, transform.position.y, 0));
			Destroy (gameObject);
		}

		// Above speed 40 the body is destroyed without Jump, but OnDestroy still resets the
		// camera.
		if (rb.velocity.magnitude > 40) {
			Destroy (gameObject);
		}
	}

	void OnCollisionEnter2D(Collision2D collisionInfo) {
		if (IsGrounded ()) {
			animator.SetTrigger ("land");
			// Zeroing velocity on a landing lets the body come to rest and sleep.
			GetComponent<Rigidbody2D> ().velocity = Vector3.zero;		
		} else {
			animator.SetTrigger ("vertical_hit");
		}
		rotate = false; 	
	}

    private bool IsGrounded()
    {
        Debug.Log(GetComponent<Collider2D>().bounds.extents.y + 0.5f);
        // The ray length is half the collider's half-height plus 0.5, so an extent of 0.4 gives
        // 0.7. More than one hit is required, since a ray starting inside this collider can also
        // hit it.
        var hits = Physics2D.RaycastAll(transform.position, Vector2.down, GetComponent<Collider2D>().bounds.extents.y / 2 + 0.5f);
        if (hits.Length > 1)
        {
            return true;
        }
        return false;
    }

    void OnCollisionExit2D(Collision2D collisionInfo) {
		// Upright rotation is restored once contact ends.
		transform.rotation = Quaternion.identity;
		animator.SetTrigger ("airborne");
		rotate = true; 
	}

	void OnDestroy() {	
        if (character == null) {
            return;
        }
        Character c = character.GetComponent<Character>();
        c.SetCameraOnCharacter();
	}


}
