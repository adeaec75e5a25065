// Stand-in for UnityEngine.AI's NavMeshAgent and NavMeshPath: there is no navigation mesh, so a path is the straight line between its ends and agents move only when warped.
namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        private Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners
        {
            get { return m_Corners; }
            internal set { m_Corners = value; }
        }

        public void ClearCorners()
        {
            m_Corners = new Vector3[0];
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination { get; private set; }

        public NavMeshPath path { get; set; } = new NavMeshPath();

        public bool pathPending
        {
            get { return false; }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return CalculatePath(target, path);
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new Vector3[] { transform.position, targetPosition };
            return true;
        }

        public void Stop()
        {
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            return true;
        }
    }
}
