// Stand-in for the Unity 4 engine (UnityEngine): NavMeshAgent and NavMeshPath with no navigation mesh:
// a path is the straight line, and the agent walks it at its speed, stopping at its stopping distance.
namespace UnityEngine
{
    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        private int corner;
        private bool stopped;

        public NavMeshPath path { get; private set; } = new NavMeshPath();

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            // This always reports success, while Unity's CalculatePath returns false when the
            // navigation mesh offers no path to the target.
            path.corners = new[] { this.transform.position, targetPosition };
            return true;
        }

        public bool SetDestination(Vector3 target)
        {
            var path = new NavMeshPath();
            return this.CalculatePath(target, path) && this.SetPath(path);
        }

        public bool SetPath(NavMeshPath path)
        {
            this.path = path;
            this.corner = 1;
            return true;
        }

        public void Stop()
        {
            this.stopped = true;
        }

        public void Resume()
        {
            this.stopped = false;
        }

        private void Update()
        {
            var corners = this.path.corners;
            if (this.stopped || this.corner >= corners.Length)
            {
                return;
            }

            var target = corners[this.corner];
            var way = new Vector3(target.x - this.transform.position.x, 0, target.z - this.transform.position.z);
            var last = this.corner == corners.Length - 1;
            var step = this.speed * Time.deltaTime;
            if (last && way.magnitude <= this.stoppingDistance)
            {
                return;
            }

            if (way.magnitude <= step)
            {
                this.transform.position = new Vector3(target.x, this.transform.position.y, target.z);
                this.corner++;
                return;
            }

            this.transform.rotation = Quaternion.LookRotation(way);
            // The height is never changed, whereas Unity's agent follows the surface of the
            // navigation mesh.
            this.transform.position += way.normalized * (last ? Mathf.Min(step, way.magnitude - this.stoppingDistance) : step);
        }
    }
}
