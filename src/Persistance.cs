using UnityEngine;

/// <summary>
/// The player's progress: the level being played and the highest level reached, kept in PlayerPrefs
/// so that it outlives a run.
/// </summary>
public class Persistance {

    static Persistance instance;

    public int currentLevel;
    public int latestLevel;

    /// <summary>
    /// The run's one instance, read from PlayerPrefs the first time.
    /// </summary>
    public static Persistance LoadInstance() {
        if (instance == null) {
            instance = new Persistance();
            instance.currentLevel = PlayerPrefs.GetInt("currentLevel", 3);
            instance.latestLevel = PlayerPrefs.GetInt("latestLevel", 0);
        }
        return instance;
    }

    public void Save() {
        PlayerPrefs.SetInt("currentLevel", currentLevel);
        PlayerPrefs.SetInt("latestLevel", latestLevel);
        PlayerPrefs.Save();
    }
}
