/*
 * Shows the count as "x " then the number, such as "x 4".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShotParPanel : MonoBehaviour {

    public Text shots;

	public void TakeShot(int shotsTaken) {
        

        shots.text = "x " + shotsTaken;


    }
}
