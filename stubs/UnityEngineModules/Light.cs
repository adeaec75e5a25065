// Stand-in for UnityEngine's Light: keeps its intensity; lights nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
    }
}
