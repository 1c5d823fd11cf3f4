/*
 * Drives the game through a stepped host in xUnit tests: each test puts scenes or objects into a
 * state, advances frames and asserts what can be seen. The tests cover rating toasts, throw speed,
 * the shot picker, comic and level order, shot lifetime and waypoint tours. Progress is shared
 * through Persistance.LoadInstance and the GameController singleton, so several tests set
 * latestLevel or currentLevel before loading a level.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules that the jobs rest on, each branch once.</summary>
public class RuleTests : GameTest {

    [Fact]
    public void Rating_follows_the_shots_against_par() {
        Level();
        LevelController level = Object.FindObjectOfType<LevelController>();
        RatingPanel panel = level.ratingPanel;
        // par is 3: shots taken and the toast they earn
        foreach (var (shots, toast) in new[] { (2, 0), (3, 1), (4, 1), (5, 2), (6, 2), (7, 3), (10, 3), (11, 4) }) {
            // The table maps shots to toasts: 2 gives 0, 3 to 4 give 1, 5 to 6 give 2, 7 to 10
            // give 3, and 11 gives 4. Only toast 4 switches the mood sprite to mood_1.
            level.shotsTaken = shots;
            panel.gameObject.SetActive(false);
            level.LevelComplete();
            Host.Step();
            GameObject shown = GameObject.Find("Toast" + toast);
            Assert.NotNull(shown);
            // Shots 3 and 4 both show Toast1, so each round destroys its toast to keep the next
            // Find from matching an old one.
            Object.Destroy(shown);
            Assert.Equal(toast == 4 ? "mood_1" : "mood_0", panel.gweepSprite.sprite.name);
        }
    }

    [Fact]
    public void Throw_force_is_lifted_to_min_power_and_cut_to_the_max_power_of_the_type() {
        Persistance.LoadInstance().latestLevel = 8;
        Level();
        // A short drag of 0.2 still launches at speed 3, the lifted minimum.
        Drag(new Vector3(-0.2f, 0, 0));
        Release();
        Assert.Equal(3, Shot.velocity.magnitude, 3);
        Program.RunUntilRest();
        HoldOnHero();
        ReleaseOver(Character.spoonShot);
        // Dragging 10 units with the spoon shot lights 7 trajectory dots and is cut to speed 12.
        Drag(new Vector3(-10, 0, 0));
        Assert.Equal(7, Character.trajectoryPoints.Count(d => d.GetComponent<Renderer>().enabled));
        Release();
        Assert.Equal(12, Shot.velocity.magnitude, 3);
    }

    [Fact]
    public void Picker_needs_a_level_past_7_the_straw_one_past_12_and_sets_up_the_hazards() {
        Persistance.LoadInstance().latestLevel = 7;
        Level();
        Character character = Character;
        BoxCollider2D breakable = Make("Breakable", new Vector3(60, 0, 0)).AddComponent<BoxCollider2D>();
        HoldOnHero();
        Assert.True(character.dragging);
        // With latestLevel at 7 the hold still starts a drag. Raising it to 13 during the hold
        // brings up both spoon and straw within two frames.
        Persistance.LoadInstance().latestLevel = 13;
        Host.Run(2);
        Assert.True(character.spoonShot.activeInHierarchy && character.strawShot.activeInHierarchy);
        ReleaseOver(character.strawShot);
        // The straw shot turns Breakable colliders into triggers. A plain release afterwards
        // neither shows regularShot nor resets them; only picking regularShot does.
        Assert.True(breakable.isTrigger);

        HoldOnHero();
        Release();
        Host.Step();
        Assert.False(character.regularShot.activeInHierarchy);
        Assert.True(breakable.isTrigger);
        HoldOnHero();
        ReleaseOver(character.regularShot);
        Assert.False(breakable.isTrigger);
    }

    [Fact]
    public void Comics_stand_before_levels_3_8_and_13_and_progress_is_kept() {
        GameController game = Singleton<GameController>.Instance;
        Persistance progress = Persistance.LoadInstance();
        // Levels 3, 8 and 13 load comics 0, 1 and 2 in scene 1. Level 4 has none and loads scene 4
        // directly.
        foreach (var (level, comic) in new[] { (3, 0), (8, 1), (13, 2), (4, -1) }) {
            progress.currentLevel = level;
            game.previousLevel = 0;
            game.StartNextLevel();
            Host.Step();
            Assert.Equal(comic, game.CurrentComic());
            Assert.Equal(comic < 0 ? level : 1, ActiveScene);
        }
        progress.currentLevel = 13;
        game.StartNextLevel();
        // The second call moves past the comic into level scene 13.
        game.StartNextLevel();
        Host.Step();
        Assert.Equal(13, ActiveScene);
        progress.currentLevel = 4;
        game.StartNextLevel();
        Host.Step();
        // Starting level 4 after reaching 13 leaves the latest level at 13.
        Assert.Equal(13, game.LatestLevelReached());
        Load(0);
        Object.FindObjectOfType<StartSceneController>().NextLevel();
        Host.Step();
        Assert.Equal(1, ActiveScene);
        // The value still reads 13 after a new run and a reassigned PlayerPrefs path.
        NewRun();
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(13, game.LatestLevelReached());
    }

    [Fact]
    public void Comic_page_turns_by_itself_and_the_opening_comic_has_no_popup() {
        Singleton<GameController>.Instance.StartNextLevel();
        Host.Run(2);
        ComicController comic = Object.FindObjectOfType<ComicController>();
        UnityEngine.UI.Image page = comic.GetComponent<UnityEngine.UI.Image>();
        Assert.Equal("0_01", page.sprite.name);
        // After 150 frames the page turns to 0_02 without input.
        Host.Run(150);
        Assert.Equal("0_02", page.sprite.name);
        comic.GoNext();
        Host.Step();
        Assert.Equal("0_03", page.sprite.name);
        Assert.True(GameObject.Find("InfoPopup") == null);
    }

    [Fact]
    public void Shot_hits_walls_is_dropped_when_too_fast_and_goes_with_its_hero() {
        Level();
        // A tall wall at x 3 stands in the path of a throw dragged left and down.
        Make("Wall", new Vector3(3, 0, 0)).AddComponent<BoxCollider2D>().size = new Vector2(1, 10);
        Drag(new Vector3(-2, -2, 0));
        Release();
        GameObject shot = Shot.gameObject;
        StepUntil(() => Triggers(shot).Contains("vertical_hit"));
        Program.RunUntilRest();
        // Cleared so that the later check for jump sees only the second shot.
        Triggers(Hero).Clear();

        Vector3 start = Hero.transform.position;
        // Dragging the other way drops the shot, and the hero neither moves nor jumps.
        Drag(new Vector3(2, -2, 0));
        Release();
        shot = Shot.gameObject;
        Program.RunUntilRest();
        Assert.True(shot == null);
        Assert.Equal(start, Hero.transform.position);
        Assert.DoesNotContain("jump", Triggers(Hero));

        Drag(new Vector3(-2, -2, 0));
        Release();
        shot = Shot.gameObject;
        Host.Run(5);
        // Destroying the hero mid-flight removes its shot by the next frame.
        Object.Destroy(Hero);
        Host.Step();
        Assert.True(shot == null);
    }

    [Fact]
    public void Looping_tour_goes_round() {
        GameObject camera = Make("Camera", Vector3.zero);
        GameObject tour = Make("Tour", Vector3.zero);
        Sounds(tour);
        WaypointSystem waypoints = tour.AddComponent<WaypointSystem>();
        waypoints.target = camera;
        // The three waypoints stand 10 apart at one second per segment. Looping keeps the tour
        // active, and the camera must lie between A and B.
        waypoints.waypoints = new System.Collections.Generic.List<GameObject> { Make("A", new Vector3(0, 10, 0)), Make("B", new Vector3(10, 10, 0)), Make("C", new Vector3(20, 10, 0)) };
        waypoints.timePerSegment = 1;
        waypoints.looping = true;
        waypoints.Begin(null);
        Host.Run(175);
        Assert.True(tour.activeInHierarchy);
        Assert.InRange(camera.transform.position.x, 1, 9);
    }
}
