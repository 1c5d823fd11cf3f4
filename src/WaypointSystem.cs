/*
 * Moves target's local x and y along waypoints, lerping from each waypoint to the next over
 * timePerSegment seconds, measured from the time Init ran. Begin stores the callback and activates
 * the object, and OnEnable resets the timing. When a non-looping path reaches its last waypoint,
 * finished is set, and the next FixedUpdate invokes the callback and deactivates the object. A
 * random sound plays whenever a new segment starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointSystem : MonoBehaviour {
	public GameObject target;
	public List<GameObject> waypoints;

	public int lastSegment;
	public int currentSegment;
    public bool looping;


    
	public float timePerSegment;

    private float startingTime;

	private bool finished;

	private System.Action CompletedCallback;

	// Use this for initialization
	void Start () {
		Init();
	}

	void Init() {
		lastSegment = 0;
		currentSegment = 0;
		startingTime = Time.time;
		finished = false;
	}

	void OnEnable() {
		Init ();
	}

	public void Begin(System.Action Callback) {
		CompletedCallback = Callback;
		gameObject.SetActive (true);
		finished = false;
	}

	

	void FixedUpdate() {

		if (finished) {
			Finish ();
			return;
		}

        // With looping on, the clock restarts once the stored segment comes within one of the end
        // of the list.
        if (looping && waypoints.Count < currentSegment + 2)
        {
            startingTime = Time.time;
        }

		float diffTime = Time.time - startingTime;

		// With timePerSegment 2 and 5 seconds elapsed, the segment is 2, segmentStartTime is 4,
		// and the fraction is 0.5.
		currentSegment = Mathf.FloorToInt (diffTime / timePerSegment);

        if (currentSegment > lastSegment)
        {
            GetComponent<SoundPlayer>().PlayRandomSound();
        }
        lastSegment = currentSegment;

		float segmentStartTime = currentSegment * timePerSegment;

		Vector3 position; Vector3 targetVector; Vector3 nextVector;
		// Past the last index, the path lerps between the first two waypoints, which requires at
		// least two waypoints.
		if (currentSegment > waypoints.Count - 1) {
			targetVector = waypoints [0].transform.position;
			nextVector = waypoints [1].transform.position;
		} else {
			targetVector = waypoints [currentSegment].transform.position;
			if (currentSegment >= waypoints.Count - 1) {
                if (looping)
                {
                    // At the last waypoint, setting -1 makes the next point waypoint 0.
                    currentSegment = -1;
                }
                else
                {
                    currentSegment = -1;
                    // This frame still positions the target; the callback runs on the next step.
                    finished = true;
                }
				
			}
			nextVector = waypoints [currentSegment + 1].transform.position;
		}



        // The lerp fraction is the share of timePerSegment gone in the segment, clamped to 1.
        position = Vector3.Lerp(targetVector, nextVector, (diffTime - segmentStartTime) / timePerSegment);

        // Only local x and y change; the target's z is kept.
        target.transform.localPosition = new Vector3(position.x, position.y, target.transform.localPosition.z);

    }

	void Finish() {
		CompletedCallback.Invoke ();
		gameObject.SetActive (false);
	}

}
