/*
 * Entering the trigger starts cameraWaypointSystem and puts the entering Projectile into pipe
 * travel. When the waypoint path finishes, ExitPipeCallback teleports that same traveller to exit.
 */
using UnityEngine;

public class PuzzlePipe : MonoBehaviour {

    public GameObject exit;

    public WaypointSystem cameraWaypointSystem;

    private GameObject pipeTraveller;

	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        cameraWaypointSystem.Begin(ExitPipeCallback);
        other.gameObject.GetComponent<Projectile>().PipeEnter(exit);
        pipeTraveller = other.gameObject;       
    }

    private void ExitPipeCallback()
    {
        pipeTraveller.GetComponent<Projectile>().PuzzlePipeTeleport();
        
    }

}
