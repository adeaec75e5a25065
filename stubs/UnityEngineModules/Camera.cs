// Stand-in for UnityEngine's Camera: keeps its settings; projects with a plain orthographic view along the world z axis, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            // Returns the first active, enabled camera in Engine.Objects, whereas Unity returns
            // the first enabled camera tagged MainCamera.
            get
            {
                foreach (GameObject go in Engine.Objects)
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public float pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return pixelWidth / pixelHeight; }
        }

        public void Render()
        {
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // Always orthographic and ignores the camera's rotation; Unity uses the camera's own
            // projection and orientation.
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / (2f * orthographicSize * aspect) + 0.5f, offset.y / (2f * orthographicSize) + 0.5f, offset.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = transform.position + new Vector3((position.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect, (position.y / pixelHeight - 0.5f) * 2f * orthographicSize, 0f);
            return new Ray(origin, transform.forward);
        }
    }
}
