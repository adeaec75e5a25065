// Stand-in for UnityEngine.AI's NavMeshAgent and NavMeshPath: there is no navigation mesh, so a path is the straight line between its ends and agents move only when warped.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public void ClearCorners()
        {
            corners = new Vector3[0];
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public NavMeshPath path { get; } = new NavMeshPath();

        public bool pathPending
        {
            get { return false; }
        }

        public bool SetDestination(Vector3 target)
        {
            return CalculatePath(target, path);
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new Vector3[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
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
