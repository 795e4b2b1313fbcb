// Stand-in for the Unity engine, not Unity: a navigation agent with no path finding, moving
// straight across the floor toward its destination.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        bool hasPath;
        Vector3 target;
        float? floorHeight;

        public Vector3 velocity { get; private set; }
        public bool pathPending => false;
        public bool isOnNavMesh => true;
        public Vector3 destination => hasPath ? target : transform.position;

        /// <summary>Distance left across the floor; 0 without a path.</summary>
        public float remainingDistance => hasPath ? Flat(target - transform.position).magnitude : 0f;

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() => hasPath = false;

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        /// <summary>
        /// Keeps the transform on the floor it started on, then steps toward the destination at
        /// speed, facing where it goes, unless stopped or without a path.
        /// </summary>
        internal void Move(float deltaTime)
        {
            Vector3 position = transform.position;
            floorHeight ??= position.y;
            if (position.y != floorHeight.Value) transform.position = new Vector3(position.x, floorHeight.Value, position.z);
            velocity = Vector3.zero;
            if (!hasPath || isStopped || deltaTime <= 0f) return;
            Vector3 toTarget = Flat(target - transform.position);
            float step = System.Math.Min(speed * deltaTime, toTarget.magnitude);
            if (step <= 0f) return;
            Vector3 direction = toTarget.normalized;
            transform.position += direction * step;
            transform.rotation = Quaternion.LookRotation(direction);
            velocity = direction * (step / deltaTime);
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Every point is walkable, so the answer is the point given.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public enum NavMeshObstacleShape
    {
        Capsule,
        Box
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
        public float carvingMoveThreshold;
        public NavMeshObstacleShape shape;
        public Vector3 size;
    }
}
