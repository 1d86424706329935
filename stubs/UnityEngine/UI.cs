// Stand-in for Unity's UnityEngine.UI, not the engine itself: the widgets' values and the vertex
// stream that mesh effects work on. Drawing is the host's part.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
    }

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
        public Material material = new Material();
    }

    public class InputField : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv1;
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> stream = new List<UIVertex>();

        public void AddUIVertexTriangleStream(List<UIVertex> verts) => stream.AddRange(verts);
        public void Clear() => stream.Clear();

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(this.stream);
        }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance = new Vector2(1, -1);

        protected Shadow()
        {
        }

        public bool IsActive() => enabled && gameObject.activeInHierarchy;

        public virtual void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            ApplyShadowZeroAlloc(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }

        // Appends a copy of each vertex in [start, end), then moves the one in place and colours it,
        // so the shadow comes before the originals.
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                var vertex = verts[i];
                verts.Add(vertex);
                vertex.position = vertex.position + new Vector3(x, y, 0);
                vertex.color = color;
                verts[i] = vertex;
            }
        }
    }
}
