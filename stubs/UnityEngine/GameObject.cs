// Unity 引擎的替身：游戏对象、组件与变换
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class GameObject {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool activeInHierarchy { get; private set; } = true;

        // 新建的对象属于当前场景
        public GameObject() {
            transform = AddComponent<Transform>();
            SceneManager.objects.Add(this);
        }

        public void SetActive(bool value) {
            // Sets the flag only, while Unity also sends OnEnable or OnDisable to the object's
            // scripts.
            activeInHierarchy = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() {
            foreach (Component component in components) {
                if (component is T t) return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Object {
        // 组件立即从其对象上移除
        public static void Destroy(Object obj) {
            // Unity defers destruction until after the current frame's Update loop, so later code
            // in that frame still finds the component there.
            if (obj is Component component) component.gameObject.components.Remove(component);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour {
        internal bool started;
    }

    // 只有世界坐标下的位置和旋转，没有父子层级和缩放
    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 forward => rotation.Rotate(Vector3.forward);
        public Vector3 right => rotation.Rotate(Vector3.right);
        public Vector3 localEulerAngles => rotation.eulerAngles;
        public Matrix4x4 worldToLocalMatrix =>
            Matrix4x4.TRS(Vector3.zero, rotation.inverse, Vector3.one) * Matrix4x4.TRS(-position, Quaternion.identity, Vector3.one);

        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q.Rotate(position - point);
            rotation = Quaternion.Multiply(q, rotation);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation.Rotate(p);
        public Vector3 InverseTransformPoint(Vector3 p) => rotation.inverse.Rotate(p - position);
        public Vector3 InverseTransformDirection(Vector3 d) => rotation.inverse.Rotate(d);
    }
}
