using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Game flow across scenes. Build indices: 0 the start scene, 1 the comic scene, and each level's
/// scene at the index of its level number. A comic plays before the first level and then before
/// every fifth level after it: comic 0 before level 3, comic 1 before level 8, up to comic 6.
/// </summary>
public class GameController : MonoBehaviour {

    const int COMIC_SCENE = 1;
    const int FIRST_LEVEL = 3;
    const int LEVELS_PER_COMIC = 5;
    const int LAST_COMIC = 6;

    public bool logoPlayed;
    public int previousLevel;

    /// <summary>
    /// The comic that belongs before the current level, or -1 when none does.
    /// </summary>
    public int CurrentComic() {
        int level = Persistance.LoadInstance().currentLevel - FIRST_LEVEL;
        if (level < 0 || level % LEVELS_PER_COMIC != 0 || level / LEVELS_PER_COMIC > LAST_COMIC) {
            return -1;
        }
        return level / LEVELS_PER_COMIC;
    }

    /// <summary>
    /// Shows the comic that belongs before the current level unless it was just shown; the comic's
    /// end calls this again. Otherwise records the level as reached and loads it.
    /// </summary>
    public void StartNextLevel() {
        Persistance p = Persistance.LoadInstance();
        if (CurrentComic() >= 0 && previousLevel != p.currentLevel) {
            previousLevel = p.currentLevel;
            SceneManager.LoadScene(COMIC_SCENE);
            return;
        }
        previousLevel = p.currentLevel;
        if (p.currentLevel > p.latestLevel) {
            p.latestLevel = p.currentLevel;
        }
        p.Save();
        SceneManager.LoadScene(p.currentLevel);
    }

    public int LatestLevelReached() {
        return Persistance.LoadInstance().latestLevel;
    }
}
