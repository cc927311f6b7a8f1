// Stand-ins for Unity's orthographic Camera, Ray, RaycastHit, Physics.Raycast against the triangles
// of active MeshColliders, and the mesh components (state only, nothing is drawn).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public int pixelWidth = 800;
        public int pixelHeight = 600;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }

        private float UnitsPerPixel
        {
            get { return orthographicSize / (pixelHeight / 2f); }
        }

        /// <summary>
        /// The point on the view plane under the screen point, p.z units along the view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The orthographic field is never read, so this maps as an orthographic view even when
            // it is false, unlike Unity's perspective mapping.
            return transform.position + transform.right * ((p.x - pixelWidth / 2f) * UnitsPerPixel)
                + transform.up * ((p.y - pixelHeight / 2f) * UnitsPerPixel) + transform.forward * p.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            return new Vector3(Vector3.Dot(d, transform.right) / UnitsPerPixel + pixelWidth / 2f,
                Vector3.Dot(d, transform.up) / UnitsPerPixel + pixelHeight / 2f, Vector3.Dot(d, transform.forward));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest hit of the ray on a triangle of an active, enabled MeshCollider's mesh.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (var collider in Object.FindObjectsOfType<MeshCollider>().Where(c => c.enabled && c.sharedMesh))
            {
                var mesh = collider.sharedMesh;
                var world = mesh.vertices.Select(v => collider.transform.TransformPoint(v)).ToArray();
                for (int i = 0; i + 2 < mesh.triangles.Length; i += 3)
                {
                    float distance;
                    if (HitsTriangle(ray, world[mesh.triangles[i]], world[mesh.triangles[i + 1]], world[mesh.triangles[i + 2]], out distance) && distance < hitInfo.distance)
                    {
                        hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance, collider = collider };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        private static bool HitsTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            distance = 0;
            var edge1 = b - a;
            var edge2 = c - a;
            var p = Vector3.Cross(ray.direction, edge2);
            float det = Vector3.Dot(edge1, p);
            // Taking Abs lets a ray hit a triangle from either side, while Unity's raycasts miss
            // the back faces of mesh colliders by default.
            if (Mathf.Abs(det) < 1e-8f)
            {
                return false;
            }
            var t = ray.origin - a;
            float u = Vector3.Dot(t, p) / det;
            var q = Vector3.Cross(t, edge1);
            float v = Vector3.Dot(ray.direction, q) / det;
            distance = Vector3.Dot(edge2, q) / det;
            // A small tolerance, so that a ray through a shared edge or corner hits, as in Unity.
            return u >= -1e-4f && v >= -1e-4f && u + v <= 1 + 1e-4f && distance >= 0;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            colors = new Color[0];
        }

        /// <summary>
        /// Empty here: no normals are kept or computed, where Unity fills in the mesh's normals.
        /// </summary>
        public void RecalculateNormals()
        {
        }
    }
}
