// Stand-in for Unity (not the engine): orthographic cameras looking along +z, their frustum
// planes, and raycasts against the colliders' boxes. No rendering, no physics engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float depth;
        public float orthographicSize = 384f;
        public float aspect = 4f / 3f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public static Camera[] allCameras
        {
            get
            {
                List<Camera> found = new List<Camera>();
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    if (((Camera)o).enabled)
                    {
                        found.Add((Camera)o);
                    }
                }
                return found.ToArray();
            }
        }

        /// <summary>
        /// This stub treats every camera as orthographic and ignores its rotation, unlike Unity,
        /// which also handles perspective cameras and the camera's orientation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
                               c.y + (p.y / Screen.height * 2f - 1f) * orthographicSize,
                               c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (orthographicSize * aspect) + 1f) * 0.5f * Screen.width,
                               ((p.y - c.y) / orthographicSize + 1f) * 0.5f * Screen.height,
                               p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            // The ray always points along +z from the near plane, where Unity follows the camera's
            // forward direction.
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
        }
    }

    public static class GeometryUtility
    {
        // The six planes of the camera's box, facing in: left, right, bottom, top, near, far.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 c = camera.transform.position;
            float w = camera.orthographicSize * camera.aspect, h = camera.orthographicSize;
            return new Plane[] {
                new Plane(new Vector3(1, 0, 0), c + new Vector3(-w, 0, 0)),
                new Plane(new Vector3(-1, 0, 0), c + new Vector3(w, 0, 0)),
                new Plane(new Vector3(0, 1, 0), c + new Vector3(0, -h, 0)),
                new Plane(new Vector3(0, -1, 0), c + new Vector3(0, h, 0)),
                new Plane(new Vector3(0, 0, 1), c + new Vector3(0, 0, camera.nearClipPlane)),
                new Plane(new Vector3(0, 0, -1), c + new Vector3(0, 0, camera.farClipPlane))
            };
        }

        // The box is outside when its corner furthest along a plane's normal is behind that plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 e = bounds.extents;
                Vector3 corner = bounds.center + new Vector3(p.normal.x >= 0 ? e.x : -e.x, p.normal.y >= 0 ? e.y : -e.y, p.normal.z >= 0 ? e.z : -e.z);
                if (p.GetDistanceToPoint(corner) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// All layers are hit here, unlike Unity, whose default mask leaves out the Ignore Raycast
        /// layer.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return RaycastAll(ray, float.PositiveInfinity, ~0);
        }

        // Every enabled collider of an active object on the mask's layers that the ray enters.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = (Collider)o;
                float d;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.IntersectRay(ray, out d) && d <= distance)
                {
                    RaycastHit hit = new RaycastHit();
                    hit.collider = c;
                    hit.distance = d;
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;

        public abstract Bounds bounds { get; }

        protected Bounds WorldBounds(Bounds local)
        {
            Vector3 s = transform.lossyScale;
            Vector3 size = Vector3.Scale(local.size, s);
            return new Bounds(transform.position + Vector3.Scale(local.center, s),
                              new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return WorldBounds(new Bounds(center, size)); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        // With no mesh there is nothing to hit: the box lies out of every ray's reach.
        public override Bounds bounds
        {
            // Rays test only the mesh's bounding box, where Unity's MeshCollider tests the mesh's
            // triangles.
            get { return sharedMesh == null ? new Bounds(Vector3.one * float.PositiveInfinity, Vector3.zero) : WorldBounds(sharedMesh.bounds); }
        }
    }
}
