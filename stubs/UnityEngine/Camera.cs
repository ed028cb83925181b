// Stand-in for UnityEngine.Camera: an orthographic camera's screen/world mapping; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                return Object.s_Live.OfType<Camera>().FirstOrDefault(c => !c.m_Destroyed && c.enabled && c.gameObject.IsInScene
                    && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"));
            }
        }

        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// Treats every camera as orthographic; Unity uses a perspective projection for cameras
        /// that are not orthographic.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            var local = new Vector3((p.x / pixelWidth - 0.5f) * w, (p.y / pixelHeight - 0.5f) * h, p.z);
            return transform.TransformPoint(local);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            float h = orthographicSize * 2f, w = h * aspect;
            return new Vector3((local.x / w + 0.5f) * pixelWidth, (local.y / h + 0.5f) * pixelHeight, local.z);
        }
    }
}
