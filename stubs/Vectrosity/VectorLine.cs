// Stand-in for Vectrosity's VectorLine, LineType and Joins: a line keeps its color on its own object under the "VectorCanvas"; drawing does nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous = 0
    }

    public enum Joins
    {
        Fill = 0,
        None = 2
    }

    public class VectorLine
    {
        private static Canvas m_Canvas;

        private readonly GameObject vector_object;

        public string name;
        public Joins joins = Joins.None;
        public Color color = Color.white;

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType) : this(name, texture, width, lineType)
        {
        }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType) : this(name, texture, width, lineType)
        {
        }

        /// <summary>
        /// The points, texture, width and line type are ignored, and the only thing made is an
        /// empty named object under the canvas; Vectrosity builds a line from these.
        /// </summary>
        private VectorLine(string name, Texture texture, float width, LineType lineType)
        {
            this.name = name;
            vector_object = new GameObject(name);
            vector_object.transform.SetParent(canvas.transform, false);
        }

        public static Canvas canvas
        {
            get
            {
                if (m_Canvas == null)
                {
                    GameObject canvas_object = new GameObject("VectorCanvas");
                    m_Canvas = canvas_object.AddComponent<Canvas>();
                    m_Canvas.sortingOrder = 1;
                }
                return m_Canvas;
            }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)vector_object.transform; }
        }

        public static void SetCanvasCamera(Camera cam)
        {
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = cam;
        }

        public static void SetCamera3D(Camera camera)
        {
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }

        /// <summary>
        /// The body is empty here, and so is Draw3D's; Vectrosity's Draw builds and shows the
        /// line's mesh.
        /// </summary>
        public void Draw()
        {
        }

        public void Draw3D()
        {
        }
    }
}
