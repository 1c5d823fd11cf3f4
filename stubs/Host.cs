// Stand-in for the game engine (not the engine itself): the host's part. It keeps the scene's
// objects, steps frames (OnEnable and Start for new behaviours, FixedUpdate, a physics step, Update,
// then the animation events) with time advancing by a fixed step, sends the scripts' messages by
// name, and loads scenes by asking the run to build them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FixedStep = 0.02f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Builds the objects of the scene with this build index, as the scene holds
        /// them.</summary>
        public static Action<int> BuildScene;

        internal static void Add(GameObject g)
        {
            objects.Add(g);
            foreach (Transform child in g.transform.children)
            {
                Add(child.gameObject);
            }
        }

        /// <summary>Takes an object and its children out of the scene: a prefab, which only
        /// Instantiate brings in.</summary>
        public static GameObject Prefab(GameObject g)
        {
            objects.Remove(g);
            foreach (Transform child in g.transform.children)
            {
                Prefab(child.gameObject);
            }
            return g;
        }

        internal static IEnumerable<GameObject> Active() => objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();

        internal static void Destroy(GameObject g)
        {
            if (g.destroyed)
            {
                return;
            }
            g.transform.parent?.children.Remove(g.transform);
            List<GameObject> tree = new List<GameObject>();
            Collect(g, tree);
            foreach (GameObject o in tree)
            {
                objects.Remove(o);
                foreach (Component c in o.components)
                {
                    Call(c, "OnDestroy", null);
                }
            }
            foreach (GameObject o in tree)
            {
                o.destroyed = true;
            }
        }

        static void Collect(GameObject g, List<GameObject> tree)
        {
            tree.Add(g);
            foreach (Transform child in g.transform.children)
            {
                Collect(child.gameObject, tree);
            }
        }

        /// <summary>Calls the method of this name, public or private, on each script of the
        /// object.</summary>
        internal static void Send(GameObject g, string method, object argument)
        {
            if (g.destroyed)
            {
                return;
            }
            foreach (Component c in g.components.ToList())
            {
                Call(c, method, argument);
            }
        }

        static void Call(Component c, string method, object argument)
        {
            if (!(c is MonoBehaviour))
            {
                return;
            }
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                methods[key] = m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { argument });
        }

        /// <summary>One frame; without a fixed step it is a frame drawn between two fixed steps:
        /// no FixedUpdate, no physics, and the fixed clock stays.</summary>
        public static void Step(bool fixedStep = true)
        {
            List<MonoBehaviour> behaviours = Active().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            Func<MonoBehaviour, bool> running = b => b.Alive && b.enabled && b.gameObject.activeInHierarchy;
            foreach (MonoBehaviour b in behaviours.Where(b => running(b)))
            {
                if (!b.enableSent)
                {
                    b.enableSent = true;
                    Call(b, "OnEnable", null);
                }
                if (!b.started && running(b))
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            if (fixedStep)
            {
                foreach (MonoBehaviour b in behaviours.Where(b => b.started && running(b)))
                {
                    Call(b, "FixedUpdate", null);
                }
                Physics2D.Step(FixedStep);
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && running(b)))
            {
                Call(b, "Update", null);
            }
            foreach (Animator a in Active().SelectMany(g => g.components).OfType<Animator>())
            {
                a.Animate();
            }
            Input.EndFrame(false);
            Time.time += fixedStep ? FixedStep : 0;
            if (SceneManager.pending is int index)
            {
                SceneManager.pending = null;
                foreach (GameObject g in objects.Where(g => !g.keepOnLoad && g.transform.parent == null).ToList())
                {
                    Destroy(g);
                }
                SceneManager.active = index;
                BuildScene(index);
            }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>A new run: no objects, no resources, no input, time and physics settings
        /// anew.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList())
            {
                Destroy(g);
            }
            Resources.assets.Clear();
            Input.EndFrame(true);
            Physics2D.Reset();
            Time.time = 0;
            SceneManager.active = 0;
            SceneManager.pending = null;
        }
    }
}
