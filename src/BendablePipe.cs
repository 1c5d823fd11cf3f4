/*
 * Plays a randomly rotated steam effect from a child particle system and, on the first 2D
 * collision, turns every platform in controlledPipes into a normal pipe.
 */
using UnityEngine;
using System.Collections.Generic;

public class BendablePipe : MonoBehaviour {
    ParticleSystem steam;
    bool bent;
    public List<Platform> controlledPipes;
    // Use this for initialization
    void Start () {
        steam = GetComponentInChildren<ParticleSystem>();
        steam.gameObject.transform.Rotate(new Vector3(0,0,1),Random.value*360);
        steam.Play();
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void PipeBend() {

        Debug.Log("A joint has just been broken!, force: ");
    }

    void OnCollisionEnter2D(Collision2D coll) {
        // The bent flag makes the conversion run once; later collisions do nothing.
        if (!bent) {
            bent = true;
            foreach(Platform p in controlledPipes) {
                p.TurnIntoNormalPipe();
            }
        }
    }
}
