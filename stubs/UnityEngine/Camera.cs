// Stand-in for Unity's camera (UnityEngine): an orthographic camera's view of the world, its frustum planes and bounds tests.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    // Orthographic only: looks along +z, the view 2 * orthographicSize high and aspect times that wide.
    public class Camera : Behaviour
    {
        /// <summary>
        /// Nothing here reads this flag: every method projects orthographically and ignores the
        /// transform's rotation. Unity, by contrast, uses a perspective projection when the flag is
        /// false and turns the view with the camera.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The first enabled camera tagged "MainCamera", else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.tag == "MainCamera") return c;
                    // Falling back to the first enabled camera differs from Unity, where
                    // Camera.main is null when no enabled camera has the MainCamera tag.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / (2f * orthographicSize * aspect) + 0.5f,
                (position.y - p.y) / (2f * orthographicSize) + 0.5f, position.z - p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point inside.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 p = camera.transform.position;
            float h = camera.orthographicSize, w = h * camera.aspect;
            return new[]
            {
                new Plane(new Vector3(1f, 0f, 0f), new Vector3(p.x - w, p.y, p.z)),
                new Plane(new Vector3(-1f, 0f, 0f), new Vector3(p.x + w, p.y, p.z)),
                new Plane(new Vector3(0f, 1f, 0f), new Vector3(p.x, p.y - h, p.z)),
                new Plane(new Vector3(0f, -1f, 0f), new Vector3(p.x, p.y + h, p.z)),
                new Plane(new Vector3(0f, 0f, 1f), new Vector3(p.x, p.y, p.z + camera.nearClipPlane)),
                new Plane(new Vector3(0f, 0f, -1f), new Vector3(p.x, p.y, p.z + camera.farClipPlane))
            };
        }

        // True unless the box lies wholly outside one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, c) + plane.distance + reach < 0) return false;
            }
            return true;
        }
    }
}
