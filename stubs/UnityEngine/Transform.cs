// Stand-in for the Unity 4 engine (UnityEngine): Transform, an object's place, turn and size, and its children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return this.parentTransform; }
            set { this.SetParent(value, true); }
        }

        public Vector3 position
        {
            // Parent scale is left out when working out world position, unlike Unity, which scales
            // localPosition by the parent's scale.
            get { return this.parentTransform == null ? this.localPosition : this.parentTransform.position + this.parentTransform.rotation * this.localPosition; }
            set { this.localPosition = this.parentTransform == null ? value : Inverse(this.parentTransform.rotation) * (value - this.parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return this.parentTransform == null ? this.localRotation : this.parentTransform.rotation * this.localRotation; }
            set { this.localRotation = this.parentTransform == null ? value : Inverse(this.parentTransform.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return this.rotation * new Vector3(0, 0, 1); }
        }

        public Vector3 right
        {
            get { return this.rotation * new Vector3(1, 0, 0); }
        }

        public Vector3 up
        {
            get { return this.rotation * new Vector3(0, 1, 0); }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            this.localRotation = this.localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = this.position;
            var worldRotation = this.rotation;
            if (this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
            }

            this.parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }

            // Only position and rotation are restored here, unlike Unity, which also adjusts
            // localScale when the world transform is kept.
            if (worldPositionStays)
            {
                this.position = worldPosition;
                this.rotation = worldRotation;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(this.children).GetEnumerator();
        }

        private static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }
    }
}
