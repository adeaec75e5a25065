// Stand-in for UnityEngine's Skybox: keeps its material.
namespace UnityEngine
{
    public class Skybox : Behaviour
    {
        public Material material;
    }
}
