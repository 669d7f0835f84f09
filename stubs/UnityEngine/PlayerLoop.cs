// Unity 引擎的替身：场景加载、玩家循环（Awake、Start、Update、LateUpdate）、时间、输入、退出
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    // 宿主程序用它逐帧驱动游戏
    public static class PlayerLoop {
        public static void Frame(float deltaTime) {
            // The host's fixed step is used as given, unlike Unity, which measures the real time
            // since the previous frame.
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours(true)) {
                if (!behaviour.started) {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours(true)) Send(behaviour, "Update");
            foreach (MonoBehaviour behaviour in Behaviours(true)) Send(behaviour, "LateUpdate");
            Input.touches = new Touch[0];
            Input.keys.Clear();
        }

        internal static IEnumerable<MonoBehaviour> Behaviours(bool activeOnly) =>
            SceneManager.objects.ToArray()
                .SelectMany(o => o.components.OfType<MonoBehaviour>()
                    .Where(b => Application.isPlaying && (!activeOnly || o.activeInHierarchy)));

        // 和 Unity 一样按名字调用消息方法（可为私有）；异常只记录，不中断循环
        internal static void Send(MonoBehaviour behaviour, string message) {
            MethodInfo method = behaviour.GetType().GetMethod(message,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try {
                method?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public static class Application {
        public static bool isPlaying { get; internal set; }

        public static void Quit() {
            foreach (MonoBehaviour behaviour in PlayerLoop.Behaviours(false)) PlayerLoop.Send(behaviour, "OnApplicationQuit");
            isPlaying = false;
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase {
        Began, Moved
    }

    public struct Touch {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode {
        Escape
    }

    // 宿主为下一帧设置的触摸和按键
    public static class Input {
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKey(KeyCode key) => keys.Contains(key);
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex;
    }

    public static class SceneManager {
        // 宿主给出的场景构建函数，下标即 buildIndex
        public static readonly List<Action> scenesInBuild = new List<Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static Scene activeScene;

        public static void LoadScene(int sceneBuildIndex) {
            objects.Clear();
            activeScene.buildIndex = sceneBuildIndex;
            Application.isPlaying = true;
            // The scene is built and Awake is sent at once, whereas Unity's LoadScene finishes
            // loading only in the next frame.
            scenesInBuild[sceneBuildIndex]();
            foreach (MonoBehaviour behaviour in PlayerLoop.Behaviours(false)) PlayerLoop.Send(behaviour, "Awake");
        }

        public static Scene GetActiveScene() => activeScene;
    }
}
