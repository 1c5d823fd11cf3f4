/*
 * Start plays either the "Logo" or "NoLogo" animation trigger, depending on
 * GameController.logoPlayed. It then sets logoPlayed, so later visits skip the logo, and sets
 * previousLevel to 0. NextLevel writes currentLevel into the loaded Persistance before starting
 * the next level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartSceneController : MonoBehaviour {
    public AudioSource soundSource;
    public void NextLevel()
    {
        Persistance p = Persistance.LoadInstance();
        p.currentLevel = 3;      
        Singleton<GameController>.Instance.StartNextLevel();
    }



    public void PlayRandomSound()
    {
        // Passing true also searches inactive children.
        GetComponentInChildren<SoundPlayer>(true).PlayRandomSound();
    }

    public void PlayLogo()
    {
        soundSource.Play();
    }

	void Start () {
        if (Singleton<GameController>.Instance.logoPlayed)
        {
            GetComponent<Animator>().SetTrigger("NoLogo");
        } else  {
            GetComponent<Animator>().SetTrigger("Logo");
        }
        Singleton<GameController>.Instance.logoPlayed = true;
        Singleton<GameController>.Instance.previousLevel = 0;

    }

}
