using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One in each level scene: counts the shots against par, shows the rating at the end, moves on
/// from the level and pauses it.
/// </summary>
public class LevelController : MonoBehaviour {

    public int parShots;
    public int shotsTaken;
    public bool Paused;
    public ShotParPanel shotParPanel;
    // Inactive until the level is complete; enabling it rates the level.
    public RatingPanel ratingPanel;

    public void TakeShot() {
        shotsTaken += 1;
        shotParPanel.TakeShot(shotsTaken);
    }

    public void LevelComplete() {
        ratingPanel.gameObject.SetActive(true);
    }

    public void RestartLevel() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void NextLevel() {
        Persistance.LoadInstance().currentLevel += 1;
        Singleton<GameController>.Instance.StartNextLevel();
    }

    public void LevelSelect() {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Each call flips the state: pausing freezes the hero and the shot in flight, resuming gives
    /// them their velocity back.
    /// </summary>
    public void Pause() {
        Paused = !Paused;
        float animationSpeed = Paused ? 0 : 1;
        FindObjectOfType<Character>().PauseToggle(animationSpeed);
        Projectile shot = FindObjectOfType<Projectile>();
        if (shot != null) {
            shot.PauseToggle(animationSpeed);
        }
    }
}
