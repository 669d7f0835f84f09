// Unity 引擎的替身：Android Java 桥（这里没有 Java 虚拟机，调用什么也不做，原始指针为零）
using System;

namespace UnityEngine {
    public class AndroidJavaObject {
        internal AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) { }
        public IntPtr GetRawClass() => IntPtr.Zero;
        public IntPtr GetRawObject() => IntPtr.Zero;
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) { }

        // 对象类型的静态字段或静态方法得到一个空的 Java 对象
        public T GetStatic<T>(string fieldName) => Plain<T>();
        public T CallStatic<T>(string methodName, params object[] args) => Plain<T>();

        static T Plain<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
    }

    public struct jvalue { }

    public static class AndroidJNIHelper {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) => IntPtr.Zero;
        /// <summary>
        /// Gives one empty jvalue per argument, unlike Unity, which converts each argument into its
        /// JNI value.
        /// </summary>
        public static jvalue[] CreateJNIArgArray(object[] args) => new jvalue[args.Length];
        public static void DeleteJNIArgArray(object[] args, jvalue[] jniArgs) { }
    }

    public static class AndroidJNI {
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
    }
}
