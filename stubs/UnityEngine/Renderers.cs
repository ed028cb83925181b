// Stand-in for Unity's renderers, audio source and 2D colliders: the state the code reads and sets;
// nothing is drawn or played.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material material;
        public int sortingLayerID;
        public int sortingOrder;
        /// <summary>
        /// Unlike Unity, which measures the drawn geometry, this base gives a zero-size box at the
        /// transform's position.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var b = sprite.bounds;
                var s = transform.lossyScale;
                // Rotation is ignored: the box is the sprite's size times the lossy scale. Unity's
                // bounds enclose the rotated sprite.
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), b.size.z));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop, playOnAwake = true, mute;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called. In Unity it turns false once a non-looping
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// This base never reports a hit. Physics2D.OverlapPoint can therefore only find subclasses
        /// that override it.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            return Object.s_Live.OfType<Collider2D>().FirstOrDefault(c => !c.m_Destroyed && c.gameObject.IsInScene
                && c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point));
        }
    }
}

namespace UnityEngine
{
    // Terrain settings are stored only; there is no terrain to draw.
    public class Terrain : Behaviour
    {
        public enum MaterialType { BuiltInStandard = 0, BuiltInLegacyDiffuse = 1, BuiltInLegacySpecular = 2, Custom = 3 }
        public bool drawTreesAndFoliage = true, castShadows = true;
        public float detailObjectDistance, detailObjectDensity, treeDistance, treeBillboardDistance, heightmapPixelError, basemapDistance;
        public int treeMaximumFullLODCount;
    }

    [System.Serializable]
    public sealed class GUIStyle
    {
        public string name = "";
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle[] customStyles = new GUIStyle[0];
        public GUIStyle FindStyle(string styleName) { return System.Array.Find(customStyles, s => s.name == styleName); }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingLayerID;
        public int sortingOrder;
    }
}
