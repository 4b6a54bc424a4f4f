// Stand-in for the Unity engine: NavMeshAgent without a navigation mesh. An agent with a destination moves
// straight toward it at its speed each frame (EngineDriver.Step) and faces where it goes.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public Vector3 destination { get; private set; }
        public Vector3 velocity { get; private set; }

        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, destination) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal void Move(float deltaTime)
        {
            Vector3 toTarget = destination - transform.position;
            if (!hasPath || isStopped || toTarget.magnitude <= stoppingDistance || deltaTime <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            float step = Mathf.Min(speed * deltaTime, toTarget.magnitude - stoppingDistance);
            velocity = toTarget.normalized * speed;
            transform.position += toTarget.normalized * step;
            Vector3 flat = new Vector3(toTarget.x, 0, toTarget.z);
            if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
