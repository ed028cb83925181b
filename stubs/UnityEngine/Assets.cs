// Stand-in for Unity's asset types. No art exists here: sprites, textures, clips and materials
// are named blanks with the sizes the code measures.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        /// <summary>
        /// Each texture here is a fixed 100 by 100 unless built with a size; Unity instead reports
        /// the size of the loaded image.
        /// </summary>
        public int width = 100, height = 100;
    }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    // A blank sprite: 100 x 100 pixels at 100 pixels a unit, pivot in the middle.
    public class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 100, 100);
        public Vector2 pivot = new Vector2(50, 50);
        public float pixelsPerUnit = 100f;
        public Rect textureRect { get { return rect; } }
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader carrying the name, even for a name no shader has; Unity
        /// returns null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    // A material keeps each named colour it is given, as its shader's properties.
    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Shader shader;
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public void SetColor(string property, Color value) { m_Colors[property] = value; }
        public Color GetColor(string property) { Color value; m_Colors.TryGetValue(property, out value); return value; }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class Mesh : Object
    {
        /// <summary>
        /// A plain field, so reading or assigning it shares the array itself; Unity's mesh.vertices
        /// returns and takes copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int vertexCount { get { return vertices.Length; } }
        public Bounds bounds { get; private set; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class PhysicMaterial : Object { }
}
