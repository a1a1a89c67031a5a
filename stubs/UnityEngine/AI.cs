// Stands in for the Unity engine's navigation (UnityEngine.AI.NavMeshAgent): the scenes hold no NavMesh (the maps have
// no islands), so an agent walks the straight line to its destination, at its speed, each frame while it is enabled and
// not stopped.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3? _destination;

        public bool isStopped { get; set; }
        public float speed { get; set; } = 3.5f;

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }

        /// <summary>One frame's walk toward the destination, run by Engine.Frame.</summary>
        internal void Walk(float dt)
        {
            if (!(_destination is Vector3 destination) || isStopped || !isActiveAndEnabled) return;
            var way = destination - transform.position;
            transform.position = way.magnitude <= speed * dt ? destination : transform.position + way.normalized * (speed * dt);
        }
    }
}
