// Stand-in for UnityEngine.Rect: 2D rectangle from (x, y) with width and height.
using Newtonsoft.Json;

namespace UnityEngine
{
    [System.Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        [JsonIgnore] public Vector2 size { get { return new Vector2(width, height); } }
        [JsonIgnore] public Vector2 min { get { return new Vector2(x, y); } }
        [JsonIgnore] public Vector2 max { get { return new Vector2(x + width, y + height); } }
        [JsonIgnore] public Vector2 center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }

        // The low edges are inside, the high edges are not.
        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }
}
