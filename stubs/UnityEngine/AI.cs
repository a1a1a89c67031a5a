// Stands in for the Unity engine's navigation (UnityEngine.AI.NavMeshAgent): it holds its values and does nothing; the agent moves nowhere.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;

        public bool isStopped { get; set; }
        public float speed { get; set; } = 3.5f;

        /// <summary>Holds the destination; there is no NavMesh to walk, so the agent stays where it is.</summary>
        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }
    }
}
