using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The start: plays the game from its first scene, as the engine and a player would. Every result
/// that it prints is computed by the game's scripts.
/// </summary>
public static class Program {

    public static int Main(string[] args) {
        List<Vector2> throws = new List<Vector2>();
        foreach (string arg in args) {
            float[] d = arg.Split(',').Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
            if (d.Length != 2 || d.Any(float.IsNaN)) {
                Console.Error.WriteLine("usage: dotnet run --project example -- dx,dy [dx,dy ...]   (a throw: how far to drag the pointer from the hero, in world units)");
                return 2;
            }
            throws.Add(new Vector2(d[0], d[1]));
        }
        Host.BuildScene = index => {
            Console.WriteLine("scene " + index);
            Scenes.Build(index);
        };
        SceneManager.LoadScene(0);
        Host.Run(10);
        Object.FindObjectOfType<StartSceneController>().NextLevel();
        Host.Step();
        for (int taps = 0; taps < 50 && SceneManager.GetActiveScene().buildIndex == 1; taps++) {
            Object.FindObjectOfType<ComicController>().GoNext();
            Host.Step();
        }
        // The camera's tour from the Finish to the hero.
        Host.Run(300);
        foreach (Vector2 t in throws) {
            Throw(t.x, t.y);
            Vector3 rest = GameObject.FindGameObjectWithTag("Player").transform.position;
            Console.WriteLine(FormattableString.Invariant($"throw {t.x},{t.y}: hero rests at ({rest.x:F1}, {rest.y:F1}), shots {Object.FindObjectOfType<ShotParPanel>().shots.text}"));
        }
        Host.Run(50);
        RatingPanel rating = Object.FindObjectOfType<RatingPanel>();
        if (rating == null) {
            Console.WriteLine("level not finished");
            return 0;
        }
        Console.WriteLine("rating: toast " + Enumerable.Range(0, 5).First(i => GameObject.Find("Toast" + i) != null));
        rating.Continue();
        Host.Step();
        return 0;
    }

    /// <summary>
    /// Puts the pointer over this world point of the current view.
    /// </summary>
    public static void PointAt(Vector3 world) {
        Input.mousePosition = Object.FindObjectOfType<Camera>().WorldToScreenPoint(world);
    }

    /// <summary>
    /// Presses Fire1 on the hero, drags the pointer dx, dy world units away, releases, and runs
    /// frames until the hero has landed and come to rest.
    /// </summary>
    public static void Throw(float dx, float dy) {
        Vector3 start = GameObject.FindGameObjectWithTag("Player").transform.position;
        PointAt(start);
        Input.Press("Fire1");
        Host.Step();
        for (int i = 1; i <= 10; i++) {
            PointAt(start + new Vector3(dx, dy, 0) * (i / 10f));
            Host.Step();
        }
        Input.Release("Fire1");
        Host.Step();
        RunUntilRest();
    }

    /// <summary>
    /// Runs frames until no shot is about and the hero, done jumping and crawling, and the camera
    /// have stood still for a second.
    /// </summary>
    public static void RunUntilRest() {
        for (int frame = 0, still = 0; frame < 3000 && still < 50; frame++) {
            Transform hero = GameObject.FindGameObjectWithTag("Player").transform, camera = Object.FindObjectOfType<Camera>().transform;
            Vector3 before = hero.position, view = camera.position;
            Host.Step();
            bool moved = Vector3.Distance(before, hero.position) > 0 || Vector3.Distance(view, camera.position) > 0.001f;
            still = moved || GameObject.Find("Gwop") != null ? 0 : still + 1;
        }
    }
}
