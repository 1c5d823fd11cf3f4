/*
 * When enabled, compares the LevelController's shotsTaken with parShots and places one of the
 * animatedToasts under iconPanel. The buttons forward to LevelController, and TryAgain and
 * Continue also hide the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RatingPanel : MonoBehaviour {

    private LevelController levelController;

    public Image gweepSprite;
	public List<Sprite> toasts;

    public List<GameObject> animatedToasts;


	public GameObject iconPanel;

    public List<Sprite> gweepMood;

	// Use this for initialization
	void Start () {
        Debug.Log("Aspect: " + FindObjectOfType<Camera>().aspect);
	}
		

    public void LevelSelect()
    {
        levelController.LevelSelect();
    }


	void OnEnable() {

        // The mood is reset each time the panel opens, so only the worst rating shows the second
        // sprite.
        gweepSprite.sprite = gweepMood[0];

        // levelController is found only here, so the button handlers need the panel to have been
        // enabled first.
        levelController = FindObjectOfType<LevelController>();

	    // The ranges are contiguous, so every count gets one rating. For example, with par 3 and 6
	    // shots the count is par plus 3, which gives rating 2.
	    if (levelController.shotsTaken < levelController.parShots) {
            ToastPanelToggle(0);
		} else if (levelController.shotsTaken == levelController.parShots || levelController.shotsTaken == levelController.parShots + 1) {
            ToastPanelToggle(1);
		} else if (levelController.shotsTaken == levelController.parShots+2 || levelController.shotsTaken == levelController.parShots+3) {
            ToastPanelToggle(2);
		} else if (levelController.shotsTaken == levelController.parShots+4 || levelController.shotsTaken == levelController.parShots+5||
                    levelController.shotsTaken == levelController.parShots + 6 || levelController.shotsTaken == levelController.parShots + 7) {
            ToastPanelToggle(3);
		} else if (levelController.shotsTaken >= levelController.parShots+8) {
            gweepSprite.sprite = gweepMood[1];
            ToastPanelToggle(4);
        }
	}

    private void ToastPanelToggle(int rating)
    {

        // Rating indexes animatedToasts directly, so the list needs five entries. SetParent with
        // false keeps the prefab's local layout values.
        GameObject animation = Instantiate(animatedToasts[rating]);
        animation.transform.SetParent(iconPanel.transform, false);

    }

    public void TryAgain()
    {
        levelController.RestartLevel();
        gameObject.SetActive(false);
    }

    public void Continue()
    {
        levelController.NextLevel();
        gameObject.SetActive(false);
    }


    // Update is called once per frame
    void Update () {
		
	}
}
