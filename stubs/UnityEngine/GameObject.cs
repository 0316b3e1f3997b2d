// Stand-in for the Unity 4 engine (UnityEngine): GameObject, an object of the scene holding its components.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;

        /// <summary>
        /// Any string can be assigned here, while Unity throws when a tag that is not defined in
        /// its tag manager is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            this.Attach(new Transform());
            Host.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)this.components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return this.activeSelf && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            this.activeSelf = value;
            if (value)
            {
                Host.Awaken(this);
            }
        }

        internal void Attach(Component component)
        {
            component.go = this;
            this.components.Add(component);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            this.Attach(component);
            Host.Awaken(this);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return this.components.OfType<T>().FirstOrDefault(c => c);
        }

        public T[] GetComponents<T>() where T : Component
        {
            return this.components.OfType<T>().Where(c => c).ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return this.GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var found = new List<T>();
            this.Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive) where T : Component
        {
            if (!includeInactive && !this.activeSelf)
            {
                return;
            }

            found.AddRange(this.components.OfType<T>().Where(c => c));
            foreach (Transform child in this.transform)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no object carries gives null here even when the tag is not defined,
            // unlike Unity, which throws for an undefined tag.
            return Host.SceneObjects().FirstOrDefault(o => o.tag == tag);
        }
    }
}
