// Stand-in for the Unity engine: NavMeshAgent without a navigation mesh. An agent with a destination moves
// straight toward it over the ground (its height kept) at its speed each frame (EngineDriver.Step) and faces where it goes.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public Vector3 destination { get; private set; }
        public Vector3 velocity { get; private set; }
        public bool hasPath { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        internal void Move(float deltaTime)
        {
            Vector3 toTarget = destination - transform.position;
            toTarget.y = 0;
            if (!hasPath || toTarget.magnitude < 1e-3f || deltaTime <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            float step = Mathf.Min(speed * deltaTime, toTarget.magnitude);
            velocity = toTarget.normalized * speed;
            transform.position += toTarget.normalized * step;
            transform.rotation = Quaternion.LookRotation(toTarget);
        }
    }
}
