/*
 * A platform whose behaviour depends on its tag. A "Finish" platform centres the camera on itself
 * at start and marks any Character inside its trigger for level end. A "Respawn" platform spawns
 * respawnPrefab when no Player-tagged object exists. A "HotPipe" or "ColdPipe" melts or freezes a
 * slow player. Other tags pull a touching player toward the platform's centre. OnCollisionStay2D
 * records the player in character and sets characterOnThisPlatform, FixedUpdate reads both, and
 * OnCollisionExit2D clears the flag.
 */
using UnityEngine;

public class Platform : MonoBehaviour {

	public GameObject respawnPrefab;
	private GameObject character;

	private bool characterOnThisPlatform;

	// Use this for initialization
	void Start () {
		if (gameObject.tag == "Finish") {
			// The camera's own z is kept, so only its x and y change.
			GameObject.Find ("Main Camera").GetComponent<Camera> ().transform.position = new Vector3 (transform.position.x, transform.position.y, GameObject.Find ("Main Camera").GetComponent<Camera> ().transform.position.z);
		}
	}
	
	// Update is called once per frame
	void Update () {		
		// Each frame this check passes, a copy is placed one unit above this platform.
		if (gameObject.tag == "Respawn" && 
			respawnPrefab != null &&
			GameObject.FindGameObjectWithTag ("Player") == null) {
			Instantiate (respawnPrefab, transform.position + Vector3.up, transform.rotation);
		}
	}

	void FixedUpdate() {
		// The flag is only set together with character in OnCollisionStay2D, so character is
		// assigned here.
		if (characterOnThisPlatform && gameObject.tag != "ColdPipe" && gameObject.tag != "HotPipe") {
			if (!character.GetComponent<Character>().dragging &&
				Mathf.Abs(transform.position.x - character.transform.position.x) > 0.2f) {
				Vector3 targetPosition = character.transform.position;
				if (targetPosition.x < transform.position.x) {
					targetPosition = new Vector3 (targetPosition.x + 0.01f, targetPosition.y, targetPosition.z);
					character.transform.rotation = new Quaternion (0, 0, 0, 1);
				} else if (targetPosition.x > transform.position.x) {
					targetPosition = new Vector3 (targetPosition.x - 0.01f, targetPosition.y, targetPosition.z);
					// A 180 degree turn about y mirrors the player when they crawl leftward.
					character.transform.rotation = Quaternion.AngleAxis (180, Vector3.up);
				}
				character.transform.position = targetPosition;					
				character.GetComponent<Animator> ().SetBool ("crawl", true);
			} else {
				// This runs within 0.2 of the centre or while dragging.
				character.GetComponent<Animator> ().SetBool ("crawl", false);
			}
		}
	}
	 	 
	public void TurnIntoNormalPipe(){
		ParticleSystem ps = GetComponentInChildren<ParticleSystem>();
		if (ps != null) {
			ps.Stop ();
		}
        gameObject.GetComponent<Animator>().SetTrigger("normalize");
        // Clearing the tag ends the melt and freeze handling and turns on the crawl pull in
        // FixedUpdate.
        gameObject.tag = "Untagged";
	}

	void OnCollisionExit2D (Collision2D coll ) {
		// This runs when any collider leaves, not only the player.
		characterOnThisPlatform = false;
		if (character != null) {
			character.GetComponent<Animator> ().SetBool ("crawl", false);
		}
	}

	void OnCollisionStay2D(Collision2D coll ){
        if (gameObject.tag == "HotPipe")
        {
            if (coll.gameObject.tag == "Player")
            {
                // Only slow contact, with speed under 0.5, triggers the animation.
                if (coll.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude < 0.5)
                {
                    coll.gameObject.GetComponent<Animator>().SetTrigger("melt");
                }
            }
        }
        else if (gameObject.tag == "ColdPipe")
        {
            if (coll.gameObject.tag == "Player")
            {
                if (coll.gameObject.GetComponent<Rigidbody2D>().velocity.magnitude < 0.5)
                {
                    coll.gameObject.GetComponent<Animator>().SetTrigger("freeze");
                }
            }
        }


        // This runs for every tag, so pipes also record the touching player.
        if (coll.gameObject.tag == "Player") {
			characterOnThisPlatform = true;
			character = coll.gameObject;
		}			
	}
		
	void OnTriggerStay2D(Collider2D other) {
		if (gameObject.tag == "Finish") {
			// Colliders without a Character are ignored.
			Character collidingCharacter = other.gameObject.GetComponent<Character> ();
			if (collidingCharacter != null) {
				collidingCharacter.levelEndPending = true;
			}
		}
	}

}
