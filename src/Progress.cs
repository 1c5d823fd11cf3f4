/*
 * Turns spinner 5 degrees per frame about negative z while not paused; Pause flips paused.
 */
using UnityEngine;

public class Progress : MonoBehaviour {

	public GameObject spinner;

    public bool paused;

	void Start () {
        paused = false;
	}

    public void Pause()
    {
        paused = !paused;
    }

    void Update () {
        if (!paused)
        {
            spinner.transform.Rotate(new Vector3(0, 0, -1), 5);
        }
	}
}
