// Stand-in for the Unity 4 engine (UnityEngine): Component, Behaviour and MonoBehaviour, the parts of a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awakened;
        internal bool started;

        public GameObject gameObject
        {
            get { return this.go; }
        }

        public Transform transform
        {
            get { return this.go.transform; }
        }

        public string tag
        {
            get { return this.go.tag; }
        }

        public override string name
        {
            get { return this.go.name; }
            set { this.go.name = value; }
        }

        public NetworkView networkView
        {
            get { return this.GetComponent<NetworkView>(); }
        }

        public Renderer renderer
        {
            get { return this.GetComponent<Renderer>(); }
        }

        public Light light
        {
            get { return this.GetComponent<Light>(); }
        }

        public T GetComponent<T>() where T : Component
        {
            return this.go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return this.go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return this.go.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// The enabled flag is only stored in this stub; in Unity, changing it also sends OnEnable
        /// or OnDisable to the script.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
