// Stand-in for UnityEngine's Physics, Ray, RaycastHit and LayerMask: there are no physics bodies, so rays hit nothing but the object a tap (Input.TapObject) is on.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Entity", 8 },
            { "Terrain", 9 },
            { "ShipDetail3D", 10 }
        };

        public static int NameToLayer(string layerName)
        {
            int layer;
            return layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            // Ignores the ray and maxDistance and reports whatever Input.TappedCollider holds;
            // Unity tests colliders along the ray.
            hitInfo.collider = Input.TappedCollider;
            return hitInfo.collider != null;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            // Always misses here, whatever the arguments.
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            RaycastHit hitInfo;
            return Raycast(ray, out hitInfo, maxDistance) ? new RaycastHit[] { hitInfo } : new RaycastHit[0];
        }
    }
}
