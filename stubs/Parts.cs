// Stand-in for the game engine (not the engine itself): input, camera, animator, sound, particles,
// renderers, resources, UI, scene loading and saved preferences, with only the members that the
// game's scripts call, plus what a run needs to give input and name animation events.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The pointer and buttons that a run sets, as a player gives them; "Fire1" is mouse
    /// button 0. Down and up last one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();

        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => up.Contains(buttonName);
        public static bool GetMouseButton(int button) => button == 0 && GetButton("Fire1");
        public static bool GetMouseButtonDown(int button) => button == 0 && GetButtonDown("Fire1");

        public static void Press(string buttonName)
        {
            held.Add(buttonName);
            down.Add(buttonName);
        }

        public static void Release(string buttonName)
        {
            held.Remove(buttonName);
            up.Add(buttonName);
        }

        internal static void EndFrame(bool all)
        {
            down.Clear();
            up.Clear();
            if (all)
            {
                held.Clear();
            }
        }
    }

    /// <summary>Orthographic: the screen's pixels map to world units around the camera's x and
    /// y.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1280, pixelHeight = 720;

        public float aspect => (float)pixelWidth / pixelHeight;
        float unitsPerPixel => 2 * orthographicSize / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(
            transform.position.x + (position.x - pixelWidth / 2f) * unitsPerPixel,
            transform.position.y + (position.y - pixelHeight / 2f) * unitsPerPixel,
            transform.position.z + position.z);

        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(
            (position.x - transform.position.x) / unitsPerPixel + pixelWidth / 2f,
            (position.y - transform.position.y) / unitsPerPixel + pixelHeight / 2f,
            position.z - transform.position.z);
    }

    /// <summary>Keeps what the scripts set. A trigger makes the clip of its name the current state;
    /// the animation event that a run names for it in events (trigger to method) is called after
    /// the frame's Update, as the clip plays.</summary>
    public class Animator : Behaviour
    {
        string state = "";
        List<string> due = new List<string>();
        public List<string> triggers = new List<string>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public Dictionary<string, string> events = new Dictionary<string, string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            state = name;
            if (events.TryGetValue(name, out string method))
            {
                due.Add(method);
            }
        }

        internal void Animate()
        {
            List<string> calls = due;
            due = new List<string>();
            foreach (string method in calls)
            {
                Host.Send(gameObject, method, null);
            }
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = state };
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public bool IsName(string name) => this.name == name;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>No sound is made: a clip plays until it is stopped.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
    }

    public class Renderer : Behaviour
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    /// <summary>Art is a blank placeholder with a name.</summary>
    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>The prefabs that a run puts in the resources folder, by path.</summary>
        public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => assets.GetValueOrDefault(path);

        public static T Load<T>(string path) where T : Object =>
            assets.GetValueOrDefault(path) as T ?? (typeof(T) == typeof(Sprite) ? (T)(Object)new Sprite { name = path } : null);
    }

    /// <summary>Integers kept in a file, so that they outlive a run.</summary>
    public static class PlayerPrefs
    {
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        /// <summary>The file; setting it reads the values again from there.</summary>
        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    /// <summary>Scenes are built by the run: a load takes effect at the end of the frame, when the
    /// host clears the scene and asks the run to build the new one.</summary>
    public static class SceneManager
    {
        internal static int active;
        internal static int? pending;

        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = active };
    }
}
