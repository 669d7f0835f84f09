// Unity 引擎的替身：透视相机、射线检测、网格与材质（不渲染）
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public class Camera : Behaviour {
        public float fieldOfView = 60; // 垂直视角
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;

        /// <summary>
        /// Any camera on an active object qualifies here and the first one created wins, whereas
        /// Unity's Camera.main also requires the MainCamera tag.
        /// </summary>
        public static Camera main =>
            SceneManager.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        // 屏幕半高对应的相机空间斜率
        float tanHalfFov => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 p = transform.InverseTransformPoint(position);
            float scale = pixelHeight / 2f / (tanHalfFov * p.z);
            return new Vector3(pixelWidth / 2f + p.x * scale, pixelHeight / 2f + p.y * scale, p.z);
        }

        public Ray ScreenPointToRay(Vector3 position) {
            float scale = tanHalfFov / (pixelHeight / 2f);
            Vector3 local = new Vector3((position.x - pixelWidth / 2f) * scale, (position.y - pixelHeight / 2f) * scale, 1);
            return new Ray(transform.position, transform.rotation.Rotate(local));
        }
    }

    public struct Ray {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit {
        public Vector3 point;
        public Transform transform;
    }

    public class BoxCollider : Component {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size;

        // 射线在本地空间与盒子相交（slab 法），返回距离
        internal bool Intersect(Ray ray, out float distance) {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformDirection(ray.direction);
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            float near = 0, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++) {
                if (ds[i] == 0) {
                    if (Math.Abs(os[i]) > half[i]) near = float.PositiveInfinity;
                    continue;
                }
                float t1 = (-half[i] - os[i]) / ds[i], t2 = (half[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    public static class Physics {
        public static bool Raycast(Ray ray) => Raycast(ray, out RaycastHit hit);

        // 最近的、处于激活对象上的盒子碰撞体
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
            hitInfo = new RaycastHit();
            float nearest = float.PositiveInfinity;
            foreach (GameObject o in SceneManager.objects.Where(o => o.activeInHierarchy)) {
                foreach (BoxCollider box in o.components.OfType<BoxCollider>()) {
                    if (box.Intersect(ray, out float distance) && distance < nearest) {
                        nearest = distance;
                        hitInfo = new RaycastHit { point = ray.origin + distance * ray.direction, transform = o.transform };
                    }
                }
            }
            return hitInfo.transform != null;
        }
    }

    public class Mesh {
        public CombineInstance[] combined = new CombineInstance[0]; // 合并进来的网格及其矩阵

        /// <summary>
        /// Only keeps the array, unlike Unity, which copies each mesh's vertices into this mesh
        /// after transforming them by its matrix.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine) {
            combined = combine;
        }
    }

    public struct CombineInstance {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself, unlike Unity, whose getter creates and assigns a copy
        /// for this object on first access.
        /// </summary>
        public Mesh mesh {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public class Material { }

    public class Renderer : Component {
        public Material material;
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour { }
}
