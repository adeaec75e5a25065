// Stand-in for UnityEngine's Renderer, MeshRenderer and SpriteRenderer: keep their materials, sprite and color (a renderer whose material no file gives has a blank one); draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_SharedMaterial;
        private Material[] m_Materials;

        public bool enabled = true;

        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get
            {
                if (m_SharedMaterial == null)
                {
                    m_SharedMaterial = (Material)Resources.Placeholder(typeof(Material), name);
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials == null)
                {
                    m_Materials = new Material[] { sharedMaterial };
                }
                return m_Materials;
            }
            set { m_Materials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
