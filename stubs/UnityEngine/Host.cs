// Stand-in for the Unity 4 engine (UnityEngine): Host, the stand-in's own API for the start (not Unity's):
// it keeps the scene, registers the levels, makes prefabs, runs the frame loop, sends the messages and feeds the input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        private static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();
        private static readonly Queue<Frame> input = new Queue<Frame>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static int building;
        private static string pendingLevel;

        internal static Frame Input = new Frame();

        /// <summary>Set by Application.Quit: the start ends its loop.</summary>
        public static bool HasQuit { get; internal set; }

        /// <summary>Registers the builder of a level under the name Application.LoadLevel asks for.</summary>
        public static void RegisterLevel(string name, Action build)
        {
            levels[name] = build;
        }

        /// <summary>Builds objects as a scene holds them: every field is set before any Awake.</summary>
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }

            if (building == 0)
            {
                foreach (var o in objects.ToList())
                {
                    Awaken(o);
                }
            }
        }

        /// <summary>Takes an object and its children out of the scene: a prefab gets no messages and no Find returns it.</summary>
        public static GameObject MakePrefab(GameObject prefab)
        {
            prefab.isPrefab = true;
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform)
            {
                MakePrefab(child.gameObject);
            }

            return prefab;
        }

        /// <summary>Loads the first level: the game runs (again).</summary>
        public static void Boot(string level)
        {
            HasQuit = false;
            Application.LoadLevel(level);
            LoadPendingLevel();
        }

        /// <summary>Runs the game for a number of seconds (frames of 1/30 s).</summary>
        public static void Run(float seconds)
        {
            for (var i = (int)System.Math.Round(seconds / Time.deltaTime); i > 0 && !HasQuit; i--)
            {
                Step();
            }
        }

        /// <summary>A click on an object: its scripts get OnMouseDown while the mouse button is down for a frame.</summary>
        public static void Click(GameObject target)
        {
            // In Unity, the object that gets OnMouseDown is found by a raycast against its
            // collider; here the named object gets it directly, whatever colliders it has, as long
            // as it is active in the hierarchy.
            input.Enqueue(new Frame { mouse = true, mousePosition = Input.mousePosition, click = target });
        }

        /// <summary>The device's key, for one frame.</summary>
        public static void Key(KeyCode key)
        {
            input.Enqueue(new Frame { mousePosition = Input.mousePosition, key = key });
        }

        /// <summary>A mouse drag by (dx, dy) pixels over ten frames, then the button goes up.</summary>
        public static void Drag(float dx, float dy)
        {
            var position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            for (var i = 0; i <= 10; i++)
            {
                input.Enqueue(new Frame { mouse = true, mousePosition = position + new Vector3(dx * i / 10f, dy * i / 10f, 0) });
            }
        }

        /// <summary>A two-finger pinch that changes the fingers' distance by d pixels over ten frames.</summary>
        public static void Pinch(float d)
        {
            var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            for (var i = 0; i <= 10; i++)
            {
                var half = new Vector2((100 + d * i / 10f) / 2f, 0);
                var delta = new Vector2(i == 0 ? 0 : d / 20f, 0);
                input.Enqueue(new Frame
                {
                    mousePosition = Input.mousePosition,
                    touches = new[]
                    {
                        new Touch { position = center - half, deltaPosition = new Vector2(-delta.x, 0) },
                        new Touch { position = center + half, deltaPosition = delta }
                    }
                });
            }
        }

        /// <summary>One frame: input, OnMouseDown, Start, Update, then the destroys and the level load that are due.</summary>
        public static void Step()
        {
            // Game time moves only when Step runs, by Time.deltaTime for each call, while Unity's
            // clock follows real time.
            Time.time += Time.deltaTime;
            Input = input.Count > 0 ? input.Dequeue() : new Frame { mousePosition = Input.mousePosition };
            if (Input.click && Input.click.activeInHierarchy)
            {
                foreach (var component in Input.click.components.ToList())
                {
                    Send(component, "OnMouseDown");
                }
            }

            var behaviours = SceneBehaviours();
            foreach (var behaviour in behaviours.Where(b => !b.started).ToList())
            {
                if (behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }

            // Update is the only per-frame message sent here; Unity also sends FixedUpdate and
            // LateUpdate.
            foreach (var behaviour in behaviours)
            {
                if (behaviour && behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }

            foreach (var due in later.Where(d => d.Key <= Time.time).ToList())
            {
                later.Remove(due);
                due.Value();
            }

            LoadPendingLevel();
        }

        internal static void Later(float seconds, Action action)
        {
            later.Add(new KeyValuePair<float, Action>(Time.time + seconds, action));
        }

        internal static void LoadLevel(string name)
        {
            pendingLevel = name;
        }

        private static void LoadPendingLevel()
        {
            if (pendingLevel == null)
            {
                return;
            }

            var name = pendingLevel;
            pendingLevel = null;
            Action build;
            if (!levels.TryGetValue(name, out build))
            {
                Debug.Log("Level '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }

            foreach (var o in objects.Where(o => o.transform.parent == null && !kept.Contains(o)).ToList())
            {
                DestroyNow(o);
            }

            Application.loadedLevelName = name;
            Build(build);
        }

        internal static void Add(GameObject o)
        {
            objects.Add(o);
        }

        internal static void KeepOnLoad(GameObject o)
        {
            kept.Add(o);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(o => o.activeInHierarchy).ToList();
        }

        private static List<Behaviour> SceneBehaviours()
        {
            return SceneObjects().SelectMany(o => o.components.OfType<Behaviour>()).ToList();
        }

        internal static void Awaken(GameObject o)
        {
            if (building > 0 || o.isPrefab || o.destroyed || !o.activeInHierarchy)
            {
                return;
            }

            foreach (var component in o.components.ToList())
            {
                if (!component.awakened)
                {
                    component.awakened = true;
                    Send(component, "Awake");
                }
            }

            foreach (Transform child in o.transform)
            {
                Awaken(child.gameObject);
            }
        }

        internal static void Destroy(Object target, float seconds)
        {
            if (target)
            {
                Later(seconds, () => DestroyNow(target));
            }
        }

        private static void DestroyNow(Object target)
        {
            if (!target)
            {
                return;
            }

            var component = target as Component;
            if (component != null)
            {
                if (component.awakened)
                {
                    Send(component, "OnDestroy");
                }

                component.destroyed = true;
                component.go.components.Remove(component);
                return;
            }

            var o = (GameObject)target;
            foreach (Transform child in o.transform)
            {
                DestroyNow(child.gameObject);
            }

            // A destroyed script gets only OnDestroy here; Unity sends OnDisable to enabled
            // scripts before it.
            foreach (var part in o.components.ToList())
            {
                if (part.awakened)
                {
                    Send(part, "OnDestroy");
                }

                part.destroyed = true;
            }

            o.transform.SetParent(null, false);
            o.destroyed = true;
            objects.Remove(o);
            kept.Remove(o);
        }

        /// <summary>Sends a message to every script of the scene, as the engine sends its network messages.</summary>
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var behaviour in SceneBehaviours())
            {
                Send(behaviour, message, args);
            }
        }

        /// <summary>Calls the method of that name, public or private, the most derived declaration counting.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            var method = Find(target.GetType(), message, args.Length);
            if (method == null || !target)
            {
                return;
            }

            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static MethodInfo Find(Type type, string name, int argumentCount)
        {
            var key = (type, name, argumentCount);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && (m.GetParameters().Length == argumentCount || m.GetParameters().Length == 0))
                        .OrderByDescending(m => m.GetParameters().Length)
                        .FirstOrDefault();
                }

                methods[key] = method;
            }

            return method;
        }

        internal class Frame
        {
            public bool mouse;
            public Vector3 mousePosition;
            public Touch[] touches = new Touch[0];
            public KeyCode key;
            public GameObject click;
        }
    }
}
