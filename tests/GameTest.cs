using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in keeps one scene for the process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new run of the game on the engine stand-in, with the example's scenes and
/// player, and progress kept in a file of its own.
/// </summary>
public abstract class GameTest {

    protected GameTest() {
        Host.Reset();
        Host.BuildScene = Scenes.Build;
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        NewRun();
    }

    /// <summary>Progress is read again from PlayerPrefs, as at the start of a run.</summary>
    protected static void NewRun() {
        typeof(Persistance).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    protected static void Load(int index) {
        SceneManager.LoadScene(index);
        Host.Run(2);
    }

    /// <summary>Level 3 with the camera's tour over and the hero at rest.</summary>
    protected static void Level() {
        Load(3);
        Host.Run(500);
    }

    protected static GameObject Hero => GameObject.FindGameObjectWithTag("Player");
    protected static Character Character => Hero.GetComponent<Character>();
    protected static Vector3 CameraAt => Object.FindObjectOfType<Camera>().transform.position;
    protected static Rigidbody2D Shot => GameObject.Find("Gwop").GetComponent<Rigidbody2D>();
    protected static int ActiveScene => SceneManager.GetActiveScene().buildIndex;
    protected static List<string> Triggers(GameObject g) => g.GetComponent<Animator>().triggers;

    /// <summary>Presses Fire1 on the hero and drags the pointer by d, still holding.</summary>
    protected static void Drag(Vector3 d) {
        Vector3 start = Hero.transform.position;
        Program.PointAt(start);
        Input.Press("Fire1");
        Host.Step();
        Program.PointAt(start + d);
        Host.Step();
    }

    /// <summary>Presses Fire1 on the hero and holds it there for over a second.</summary>
    protected static void HoldOnHero() {
        Program.PointAt(Hero.transform.position);
        Input.Press("Fire1");
        Host.Run(60);
    }

    protected static void ReleaseOver(GameObject g) {
        Program.PointAt(g.transform.position);
        Host.Step();
        Release();
    }

    protected static void Release() {
        Input.Release("Fire1");
        Host.Step();
    }

    protected static void Click(string button) {
        Input.Press(button);
        Host.Step();
        Input.Release(button);
        Host.Step();
    }

    protected static void StepUntil(Func<bool> done) {
        for (int i = 0; i < 2000 && !done(); i++) {
            Host.Step();
        }
        Assert.True(done());
    }

    protected static GameObject Make(string name, Vector3 at, GameObject parent = null) {
        GameObject g = new GameObject(name) { tag = name };
        g.transform.position = at;
        g.transform.parent = parent?.transform;
        return g;
    }

    /// <summary>A falling box with this tag.</summary>
    protected static GameObject Body(string tag, Vector3 at) {
        GameObject g = Make(tag, at);
        g.AddComponent<Rigidbody2D>();
        g.AddComponent<BoxCollider2D>();
        return g;
    }

    protected static AudioSource Sounds(GameObject g) {
        g.AddComponent<SoundPlayer>().soundEffects = new List<AudioClip> { new AudioClip { name = "pop" }, new AudioClip { name = "squeak" } };
        return g.AddComponent<AudioSource>();
    }
}
