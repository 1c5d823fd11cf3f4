using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>One test a job of the game, as the game runs it.</summary>
public class JobTests : GameTest {

    [Fact]
    public void Aim_faces_away_from_the_pointer_shows_the_dots_and_release_throws() {
        Level();
        Drag(new Vector3(2, -1, 0));
        // A y of 1 in the rotation quaternion is a half turn about y, so the hero faces left while
        // the pointer is dragged to its right.
        Assert.Equal(1, Hero.transform.rotation.y, 4);
        // Exactly four trajectory dots are shown during the drag, and every other dot stays
        // hidden.
        Assert.Equal(4, Character.trajectoryPoints.Count(d => d.GetComponent<Renderer>().enabled));
        Release();
        Assert.Contains("regular_throw", Triggers(Hero));
    }

    [Fact]
    public void Throw_makes_the_shot_with_the_drag_force_and_counts_it() {
        Level();
        Drag(new Vector3(-2, -1, 0));
        Release();
        Assert.Equal(Hero.transform.position, Shot.transform.position);
        // The launch velocity is the drag reversed and tripled: a drag of (-2, -1) gives (6, 3),
        // to one decimal.
        Assert.Equal(6, Shot.velocity.x, 1);
        Assert.Equal(3, Shot.velocity.y, 1);
        Assert.DoesNotContain(Character.trajectoryPoints, d => d.GetComponent<Renderer>().enabled);
        Assert.Equal(1, Object.FindObjectOfType<LevelController>().shotsTaken);
        Assert.Equal("x 1", Object.FindObjectOfType<ShotParPanel>().shots.text);
        Assert.False(Object.FindObjectOfType<OutlineEffect>().enabled);
    }

    [Fact]
    public void Shot_flies_lands_and_the_hero_jumps_to_it() {
        Level();
        Drag(new Vector3(-2, -2, 0));
        Release();
        Host.Run(5);
        Rigidbody2D shot = Shot;
        float heading = Mathf.Atan2(shot.velocity.y, shot.velocity.x) * Mathf.Rad2Deg;
        // For a turn about z the angle is 2·atan2(z, w) of the quaternion, so the shot must point
        // along its velocity to within two degrees.
        Assert.Equal(heading, 2 * Mathf.Atan2(shot.transform.rotation.z, shot.transform.rotation.w) * Mathf.Rad2Deg, 2.0);
        Assert.Equal(shot.transform.position.x, CameraAt.x, 3);
        // This waits up to 2000 steps for the hero's landing trigger. By then the shot has played
        // land and been destroyed, and the hero stands between x 6 and 10.
        StepUntil(() => Triggers(Hero).Contains("landing"));
        Assert.Contains("land", Triggers(shot.gameObject));
        Assert.True(GameObject.Find("Gwop") == null);
        Assert.InRange(Hero.transform.position.x, 6, 10);
        Assert.Equal(Hero.transform.position.x, CameraAt.x, 3);
    }

    [Fact]
    public void Rewind_goes_back_a_jump_but_never_past_the_start() {
        Level();
        Vector3 start = Hero.transform.position;
        Program.Throw(-2, -2);
        // The hero's position after the first throw is where the first Cancel must bring it back
        // to.
        Vector3 platform = Hero.transform.position;
        Program.Throw(-0.5f, -0.5f);
        // The second, short throw must actually move the hero, or the rewind check would prove
        // nothing.
        Assert.NotEqual(platform.x, Hero.transform.position.x);
        Click("Cancel");
        Assert.Equal(platform, Hero.transform.position);
        // Two jumps were made and one is already undone, so one more Cancel reaches the start. The
        // other two Cancels check that the hero stays there.
        for (int i = 0; i < 3; i++) {
            Click("Cancel");
        }
        Assert.Equal(start, Hero.transform.position);
    }

    [Fact]
    public void Holding_on_the_hero_past_level_7_opens_the_picker_and_picks_the_spoon() {
        // This is set before the level loads, so the level sees a latest level above 7.
        Persistance.LoadInstance().latestLevel = 8;
        Level();
        // A frozen Bendable body sits far from the hero at x 50. Picking the spoon must unfreeze
        // it.
        Rigidbody2D bendable = Body("Bendable", new Vector3(50, 5, 0)).GetComponent<Rigidbody2D>();
        bendable.constraints = RigidbodyConstraints2D.FreezeAll;
        Character character = Character;
        // Holding opens the picker: the straw choice is hidden and the spoon choice sits at the
        // hero's position plus shotSelect1.
        HoldOnHero();
        Assert.False(character.strawShot.activeInHierarchy);
        Assert.Equal(Hero.transform.position + character.shotSelect1, character.spoonShot.transform.position);
        ReleaseOver(character.spoonShot);
        Assert.True(Hero.GetComponent<Animator>().bools["spoon"]);
        Assert.Equal(RigidbodyConstraints2D.None, bendable.constraints);
    }

    [Fact]
    public void Fire2_powers_up_the_outline_and_powers_it_down() {
        Level();
        OutlineEffect outline = Object.FindObjectOfType<OutlineEffect>();
        Click("Fire2");
        Host.Step();
        Assert.Contains(Hero.GetComponent<SpriteRenderer>(), outline.outlineRenderers);
        // The thickness is the pulse curve's value one fixed step before the current time, and the
        // intensity stays two below it.
        Assert.Equal(Character.poweredPulse.Evaluate(Time.time - Host.FixedStep), outline.lineThickness);
        Assert.Equal(outline.lineThickness - 2, outline.lineIntensity);
        Click("Fire2");
        Assert.Empty(outline.outlineRenderers);
    }

    [Fact]
    public void Idle_flourish_after_ten_seconds_unless_busy() {
        Level();
        List<string> triggers = Triggers(Hero);
        // Triggers left over from loading the level are cleared, so only those from the idle wait
        // are counted.
        triggers.Clear();
        Hero.GetComponent<Animator>().Play("melt");
        Host.Run(600);
        Assert.Empty(triggers);
        Hero.GetComponent<Animator>().Play("landing");
        Host.Run(510);
        // In the melt state, 600 steps bring no trigger. After landing, 510 steps bring exactly
        // one, with one of the three regular idle names.
        Assert.Matches("^regular_(basic|folding|squish)_idle$", Assert.Single(triggers));
    }

    [Fact]
    public void Platforms_crawl_melt_freeze_and_respawn_the_hero() {
        Level();
        Drag(new Vector3(-2, -2, 0));
        Release();
        StepUntil(() => Hero.GetComponent<Animator>().bools.GetValueOrDefault("crawl"));
        float x = Hero.transform.position.x;
        Host.Step();
        // Each step of crawling moves the hero 0.01 to the right, without turning it.
        Assert.Equal(x + 0.01f, Hero.transform.position.x, 4);
        Assert.Equal(0, Hero.transform.rotation.y);

        // A hot pipe is placed at x 30 and a cold one at x 40, each 4 units wide. The hero is put
        // one unit above each for three steps.
        foreach (string pipe in new[] { "HotPipe", "ColdPipe" }) {
            GameObject platform = Make(pipe, new Vector3(pipe == "HotPipe" ? 30 : 40, 0, 0));
            platform.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
            platform.AddComponent<Platform>();
            Hero.transform.position = platform.transform.position + Vector3.up;
            Host.Run(3);
        }
        Assert.Contains("melt", Triggers(Hero));
        Assert.Contains("freeze", Triggers(Hero));

        GameObject hero = Hero;
        // Destroying the hero makes a new one appear at (0, 1, 0) within one step.
        Object.Destroy(hero);
        Host.Step();
        Assert.NotSame(hero, Hero);
        Assert.Equal(new Vector3(0, 1, 0), Hero.transform.position);
    }

    [Fact]
    public void Hero_at_rest_on_the_finish_completes_the_level_with_its_rating() {
        Level();
        // Two full throws bring the hero to the finish, and five more steps let it settle there.
        Program.Throw(-2, -2);
        Program.Throw(-2, -2);
        Host.Run(5);
        Assert.Contains("happy", Triggers(Hero));
        GameObject toast = GameObject.Find("Toast0");
        // The first rating toast is placed under the rating panel's icon panel.
        Assert.Same(Object.FindObjectOfType<RatingPanel>().iconPanel.transform, toast.transform.parent);
    }

    [Fact]
    public void Rating_buttons_restart_continue_or_go_back_to_the_start() {
        // These are the scenes expected after TryAgain, Continue and LevelSelect: level 3 again,
        // level 4, and the start scene.
        int[] expected = { 3, 4, 0 };
        for (int button = 0; button < 3; button++) {
            Persistance.LoadInstance().currentLevel = 3;
            Level();
            LevelController level = Object.FindObjectOfType<LevelController>();
            level.LevelComplete();
            Host.Step();
            RatingPanel panel = Object.FindObjectOfType<RatingPanel>();
            if (button == 0) panel.TryAgain();
            if (button == 1) panel.Continue();
            if (button == 2) panel.LevelSelect();
            // The panel is checked to hide at once only for TryAgain and Continue.
            if (button < 2) {
                Assert.False(panel.gameObject.activeInHierarchy);
            }
            Host.Step();
            Assert.Equal(expected[button], ActiveScene);
            Assert.True(level == null);
        }
    }

    [Fact]
    public void Breakable_hazard_breaks_once_for_a_projectile() {
        // A trigger box at the origin gets particles, sound and a solid child. Each body below is
        // dropped onto it from two units up.
        GameObject hazard = Make("Hazard", new Vector3(0, 0, 0));
        BoxCollider2D trigger = hazard.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        ParticleSystem particles = hazard.AddComponent<ParticleSystem>();
        AudioSource sound = Sounds(hazard);
        BreakableHazard breakable = hazard.AddComponent<BreakableHazard>();
        breakable.solidPiece = Make("Solid", Vector3.zero, hazard);
        Body("Player", new Vector3(0, 2, 0));
        // A Player body rests on the hazard for 60 steps without breaking it. Only the Projectile
        // body breaks it.
        Host.Run(60);
        Assert.False(breakable.broken);
        Body("Projectile", new Vector3(0, 2, 0));
        StepUntil(() => breakable.broken);
        // Breaking turns the trigger off, hides the solid piece, and plays both the particles and
        // a sound.
        Assert.False(trigger.enabled);
        Assert.False(breakable.solidPiece.activeInHierarchy);
        Assert.True(particles.isPlaying);
        Assert.True(sound.isPlaying);
    }

    [Fact]
    public void Bendable_pipe_steams_and_its_first_hit_turns_the_hot_pipes_plain() {
        GameObject bendable = Body("Bendable", Vector3.zero);
        // The bendable is frozen so that it stays in place under the falling shot.
        bendable.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        ParticleSystem steam = Make("Steam", Vector3.zero, bendable).AddComponent<ParticleSystem>();
        GameObject hot = Make("HotPipe", new Vector3(10, 0, 0));
        hot.AddComponent<Animator>();
        ParticleSystem hotSteam = Make("Steam", hot.transform.position, hot).AddComponent<ParticleSystem>();
        hotSteam.Play();
        bendable.AddComponent<BendablePipe>().controlledPipes = new List<Platform> { hot.AddComponent<Platform>() };
        Host.Step();
        // After one step the bendable's own steam is playing and has been turned away from the
        // identity rotation.
        Assert.True(steam.isPlaying);
        Assert.NotEqual(1, steam.transform.rotation.w);
        Body("Shot", new Vector3(0, 2, 0));
        // The Shot body falls onto the bendable. Its hit must retag the controlled hot pipe
        // Untagged, stop that pipe's steam and trigger normalize.
        StepUntil(() => hot.tag == "Untagged");
        Assert.False(hotSteam.isPlaying);
        Assert.Contains("normalize", Triggers(hot));
    }

    [Fact]
    public void Puzzle_pipe_holds_the_shot_while_the_camera_tours_then_lets_it_out() {
        Level();
        GameObject exit = Make("Exit", new Vector3(8, 3, 0));
        GameObject tour = Make("Tour", Vector3.zero);
        AudioSource sound = Sounds(tour);
        WaypointSystem waypoints = tour.AddComponent<WaypointSystem>();
        waypoints.target = GameObject.Find("Main Camera");
        // The camera tour runs over A, B and C at y 10, two time units per segment, and starts
        // inactive until the pipe activates it.
        waypoints.waypoints = new List<GameObject> { Make("A", new Vector3(0, 10, 0)), Make("B", new Vector3(10, 10, 0)), Make("C", new Vector3(20, 10, 0)) };
        waypoints.timePerSegment = 2;
        tour.SetActive(false);
        GameObject pipe = Make("Pipe", new Vector3(1.5f, 2.3f, 0));
        pipe.AddComponent<BoxCollider2D>().isTrigger = true;
        PuzzlePipe puzzle = pipe.AddComponent<PuzzlePipe>();
        puzzle.exit = exit;
        puzzle.cameraWaypointSystem = waypoints;

        Drag(new Vector3(-2, -2, 0));
        Release();
        StepUntil(() => tour.activeInHierarchy);
        Rigidbody2D shot = Shot;
        // While the tour runs, the shot is held asleep inside the pipe.
        Assert.True(shot.IsSleeping());
        Host.Run(50);
        // 50 steps into the tour the camera is partway from A to B, at x 4 to 6 and y 10, and no
        // sound has played yet.
        Assert.InRange(CameraAt.x, 4, 6);
        Assert.Equal(10, CameraAt.y);
        Assert.False(sound.isPlaying);
        Host.Run(60);
        // 60 steps later the tour's sound has started. Stopping it by hand must still hold after
        // the next step.
        Assert.True(sound.isPlaying);
        sound.Stop();
        Host.Step();
        Assert.False(sound.isPlaying);
        StepUntil(() => !tour.activeInHierarchy);
        // Once the tour ends, the shot is at the exit to two decimals and awake again.
        Assert.Equal(exit.transform.position.x, shot.transform.position.x, 2);
        Assert.Equal(exit.transform.position.y, shot.transform.position.y, 2);
        Assert.True(shot.IsAwake());
    }

    [Fact]
    public void Camera_tours_from_the_finish_to_the_hero_follows_it_and_pans() {
        Load(3);
        // The level opens with the camera at the finish, x 16, and 125 steps later it has come to
        // x 8.
        Assert.Equal(16, CameraAt.x);
        Host.Run(125);
        Assert.Equal(8, CameraAt.x, 1);
        Host.Run(400);
        // After the tour the camera follows the hero, up to 4 units to its left.
        Assert.InRange(CameraAt.x - Hero.transform.position.x, -4, 0);
        float followed = CameraAt.x;
        // The press is 3 units right of the hero, off it, so the drag pans the camera instead of
        // aiming.
        Program.PointAt(Hero.transform.position + new Vector3(3, 0, 0));
        Input.Press("Fire1");
        Host.Step(false);
        Host.Step();
        Program.PointAt(Hero.transform.position + new Vector3(5, 0, 0));
        Host.Run(50);
        // Moving the pointer right pulls the camera left by more than a unit. After release, 300
        // steps bring it back to the followed x.
        Assert.True(CameraAt.x < followed - 1);
        Release();
        Host.Run(300);
        Assert.Equal(followed, CameraAt.x, 1);
    }

    [Fact]
    public void Comic_shows_its_pages_the_new_throw_popup_and_starts_the_level() {
        Persistance.LoadInstance().currentLevel = 8;
        Singleton<GameController>.Instance.StartNextLevel();
        Host.Run(2);
        ComicController comic = Object.FindObjectOfType<ComicController>();
        Image page = comic.GetComponent<Image>();
        // Each page's sprite name is the path it was loaded by, because the stub's Resources names
        // placeholder sprites by their path.
        Assert.Equal("1_01", page.sprite.name);
        for (int tap = 2; tap <= 3; tap++) {
            comic.GoNext();
            Host.Step();
            Assert.Equal("1_0" + tap, page.sprite.name);
        }
        // After the third page a popup about a new throw is shown, and one more tap starts level
        // 8.
        Assert.StartsWith("New Throw Available", GameObject.Find("InfoPopup").GetComponent<InfoPopupPanel>().text.text);
        comic.GoNext();
        Host.Step();
        Assert.Equal(8, ActiveScene);
    }

    [Fact]
    public void Start_scene_plays_the_logo_once_and_its_button_starts_the_game() {
        Load(0);
        GameObject menu = GameObject.Find("StartScene");
        Assert.Contains("Logo", Triggers(menu));
        Assert.True(menu.GetComponent<StartSceneController>().soundSource.isPlaying);
        // With a previous level other than 0, the next load plays NoLogo, starts the Sounds object
        // and resets the previous level to 0.
        Singleton<GameController>.Instance.previousLevel = 3;
        Load(0);
        menu = GameObject.Find("StartScene");
        Assert.Contains("NoLogo", Triggers(menu));
        Assert.True(GameObject.Find("Sounds").GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0, Singleton<GameController>.Instance.previousLevel);
        menu.GetComponent<StartSceneController>().NextLevel();
        Host.Step();
        Assert.Equal(1, ActiveScene);
        Assert.Equal(3, Persistance.LoadInstance().currentLevel);
    }

    [Fact]
    public void Game_flow_shows_the_comic_before_its_level_then_the_level() {
        GameController game = Singleton<GameController>.Instance;
        Persistance.LoadInstance().currentLevel = 8;
        // At current level 8, the first start goes to scene 1 with comic 1. The second goes to
        // scene 8, which becomes the latest level reached.
        game.StartNextLevel();
        Host.Step();
        Assert.Equal(1, ActiveScene);
        Assert.Equal(1, game.CurrentComic());
        game.StartNextLevel();
        Host.Step();
        Assert.Equal(8, ActiveScene);
        Assert.Equal(8, game.LatestLevelReached());
    }

    [Fact]
    public void Pause_freezes_the_hero_and_the_shot_and_resuming_gives_the_velocity_back() {
        Level();
        Drag(new Vector3(-2, -2, 0));
        Release();
        Host.Run(5);
        Rigidbody2D shot = Shot;
        Vector2 velocity = shot.velocity;
        Vector3 at = shot.transform.position;
        LevelController level = Object.FindObjectOfType<LevelController>();
        // The first Pause call pauses the level, and the second call resumes it.
        level.Pause();
        // A drag while paused must not start aiming.
        Drag(new Vector3(-1, -1, 0));
        Assert.False(Character.dragging);
        Release();
        Host.Run(20);
        // For 20 paused steps the shot keeps its place and sleeps. Resuming gives back its
        // velocity exactly.
        Assert.Equal(at, shot.transform.position);
        Assert.True(shot.IsSleeping());
        level.Pause();
        Assert.Equal(velocity, shot.velocity);
    }

    [Fact]
    public void Sound_player_plays_a_random_or_named_clip_and_stops() {
        GameObject g = Make("Sounds", Vector3.zero);
        AudioSource source = Sounds(g);
        SoundPlayer player = g.GetComponent<SoundPlayer>();
        Host.Step();
        player.PlayAnimationSpecificSoundEffect("squeak");
        Assert.Equal("squeak", source.clip.name);
        for (int i = 0; i < 10; i++) {
            player.PlayRandomSound();
            // After squeak is named, every random pick in this loop is expected to stay on squeak.
            Assert.Equal("squeak", source.clip.name);
        }
        player.StopSound();
        Assert.False(source.isPlaying);
        // A random sound restarts the stopped source, and destroying the object stops it again.
        player.PlayRandomSound();
        Assert.True(source.isPlaying);
        Object.Destroy(g);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void Spinner_turns_clockwise_until_paused() {
        GameObject spinner = Make("Spinner", Vector3.zero);
        Progress progress = Make("Progress", Vector3.zero).AddComponent<Progress>();
        progress.spinner = spinner;
        Host.Run(3);
        // Three steps turn the spinner to -15° about z, which is clockwise, and after Pause three
        // more steps leave it there.
        Assert.Equal(Quaternion.AngleAxis(-15, Vector3.forward).z, spinner.transform.rotation.z, 4);
        progress.Pause();
        Host.Run(3);
        Assert.Equal(Quaternion.AngleAxis(-15, Vector3.forward).z, spinner.transform.rotation.z, 4);
    }
}
