/*
 * Builds each scene in code: Program routes Host.BuildScene here, and Host.Step calls it after a
 * SceneManager load. Every new GameObject joins the scene at once. Host.Prefab takes an object,
 * and the children it has by then, back out, so it returns only as an Instantiate copy. Fields are
 * wired straight from these objects, so scripts find their sounds, panels, prefabs and tuning
 * already set when their Start runs. A level is three 4-by-1 platforms on y 0 at x 0, 8 and 16,
 * the first holding the hero prefab and the last the goal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part that the scenes would hold: builds each scene's objects when SceneManager
/// loads it. 0 the start scene, 1 the comic scene, any other index the plain level.
/// </summary>
public static class Scenes {

    public static void Build(int index) {
        if (index == 0) {
            StartScene();
        } else if (index == 1) {
            ComicScene();
        } else {
            LevelScene();
        }
    }

    static void StartScene() {
        GameObject menu = new GameObject("StartScene");
        Animator animator = menu.AddComponent<Animator>();
        animator.events["Logo"] = "PlayLogo";
        animator.events["NoLogo"] = "PlayRandomSound";
        menu.AddComponent<StartSceneController>().soundSource = menu.AddComponent<AudioSource>();
        GameObject sounds = new GameObject("Sounds");
        sounds.transform.parent = menu.transform;
        sounds.AddComponent<AudioSource>();
        sounds.AddComponent<SoundPlayer>().soundEffects = new List<AudioClip> { new AudioClip { name = "pop" }, new AudioClip { name = "squeak" } };
    }

    static void ComicScene() {
        GameObject page = new GameObject("Comic");
        page.AddComponent<Image>();
        ComicController comic = page.AddComponent<ComicController>();
        comic.timePerSegment = 3;
        // The popup is a prefab, so only a copy made by Instantiate appears in the scene; its
        // panel writes into the Text on the same object.
        comic.infoPopup = Host.Prefab(new GameObject("InfoPopup"));
        comic.infoPopup.AddComponent<InfoPopupPanel>().text = comic.infoPopup.AddComponent<Text>();
    }

    static void LevelScene() {
        GameObject camera = new GameObject("Main Camera");
        // At z -10 the camera looks toward the plane z 0, where every level object sits.
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraControl>();
        camera.AddComponent<OutlineEffect>();

        LevelController level = new GameObject("LevelController").AddComponent<LevelController>();
        level.parShots = 3;
        level.shotParPanel = new GameObject("ShotParPanel").AddComponent<ShotParPanel>();
        level.shotParPanel.shots = level.shotParPanel.gameObject.AddComponent<Text>();
        // Built inactive; its OnEnable and Start wait until LevelController.LevelComplete
        // activates it.
        level.ratingPanel = RatingPanel();

        Platform("Respawn", 0, "Respawn").respawnPrefab = Hero();
        Platform("Platform", 8, "Untagged");
        // Besides the platform's own collider spanning y -0.5 to 0.5, this trigger of the same
        // width covers y 0.5 to 1.5, the unit just above the top surface.
        BoxCollider2D goal = Platform("Finish", 16, "Finish").gameObject.AddComponent<BoxCollider2D>();
        goal.isTrigger = true;
        goal.size = new Vector2(4, 1);
        goal.offset = new Vector2(0, 1);
        // Copies of this resource keep the name "Gwop", which RunUntilRest looks for to tell
        // whether a shot is still about.
        Resources.assets["Gwop"] = Gwop();
    }

    static Platform Platform(string name, float x, string tag) {
        GameObject platform = new GameObject(name) { tag = tag };
        platform.transform.position = new Vector3(x, 0, 0);
        // Centred on (x, 0), so a platform spans x - 2 to x + 2: for x 8 that is 6 to 10, which
        // leaves 4-unit gaps between the three.
        platform.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
        return platform.AddComponent<Platform>();
    }

    static RatingPanel RatingPanel() {
        GameObject panel = new GameObject("RatingPanel");
        RatingPanel rating = panel.AddComponent<RatingPanel>();
        rating.gweepSprite = panel.AddComponent<Image>();
        rating.gweepMood = new List<Sprite> { new Sprite { name = "mood_0" }, new Sprite { name = "mood_1" } };
        rating.toasts = new List<Sprite>();
        rating.animatedToasts = new List<GameObject>();
        for (int i = 0; i < 5; i++) {
            rating.toasts.Add(new Sprite { name = "toast_" + i });
            // Named Toast0 to Toast4; Program reports as the rating the lowest i for which an
            // active object named "Toast" + i is found.
            rating.animatedToasts.Add(Host.Prefab(new GameObject("Toast" + i)));
        }
        rating.iconPanel = new GameObject("IconPanel");
        rating.iconPanel.transform.parent = panel.transform;
        panel.SetActive(false);
        return rating;
    }

    /// <summary>
    /// The hero prefab, on layer 9, with the animation events of its clips: each throw clip calls
    /// CreateProjectile, "jump" Jumping and "happy" LevelCompleteEvent.
    /// </summary>
    static GameObject Hero() {
        GameObject hero = new GameObject("Hero") { tag = "Player", layer = 9 };
        hero.AddComponent<Rigidbody2D>();
        hero.AddComponent<PolygonCollider2D>();
        hero.AddComponent<SpriteRenderer>();
        Animator animator = hero.AddComponent<Animator>();
        foreach (string type in new[] { "regular", "spoon", "straw" }) {
            animator.events[type + "_throw"] = "CreateProjectile";
        }
        animator.events["jump"] = "Jumping";
        animator.events["happy"] = "LevelCompleteEvent";
        Character character = hero.AddComponent<Character>();
        character.trajectoryPoints = new List<GameObject>();
        character.TrajectoryPointPrefeb = Host.Prefab(new GameObject("TrajectoryPoint"));
        character.TrajectoryPointPrefeb.AddComponent<Renderer>();
        // Icons are parented before Host.Prefab(hero) runs, so they leave the scene with the hero
        // and come back in each copy of it.
        character.regularShot = Icon("RegularShot", hero);
        character.spoonShot = Icon("SpoonShot", hero);
        character.strawShot = Icon("StrawShot", hero);
        character.shotSelect1 = new Vector3(-1.5f, 1.5f, 0);
        character.shotSelect2 = new Vector3(1.5f, 1.5f, 0);
        character.shotSelect2Angle = 30;
        // Three entries apiece. The pulse curve goes from 3 at time 0 to 5 at time 1 and back to 3
        // at time 2, so this stub's linear Evaluate gives 4 at time 0.5.
        character.minPower = new float[] { 3, 3, 3 };
        character.maxPower = new float[] { 9, 12, 15 };
        character.poweredPulse = new AnimationCurve(new Keyframe(0, 3), new Keyframe(1, 5), new Keyframe(2, 3));
        return Host.Prefab(hero);
    }

    static GameObject Icon(string name, GameObject hero) {
        GameObject icon = new GameObject(name);
        icon.transform.parent = hero.transform;
        icon.AddComponent<PolygonCollider2D>().isTrigger = true;
        icon.SetActive(false);
        return icon;
    }

    /// <summary>
    /// The "Gwop" resource, the shot, on layer 8.
    /// </summary>
    static GameObject Gwop() {
        GameObject shot = new GameObject("Gwop") { tag = "Projectile", layer = 8 };
        shot.AddComponent<Rigidbody2D>();
        shot.AddComponent<BoxCollider2D>();
        shot.AddComponent<Animator>();
        shot.AddComponent<Projectile>();
        return Host.Prefab(shot);
    }
}
