// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject). Calls go by name to
// the plain stand-in of the Java side in AndroidSdk.cs. Not the real bridge.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly object target;

        internal AndroidJavaObject(object target)
        {
            this.target = target;
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        protected object Invoke(string methodName, object[] args)
        {
            AndroidSdk.Log($"{target}.{methodName}({string.Join(", ", args)})");
            var method = target.GetType().GetMethod(methodName) ?? throw new Exception("AndroidJavaException: no method " + methodName);
            return method.Invoke(target, args);
        }

        /// <summary>
        /// Dispose releases nothing in this stub, unlike Unity, where it frees the underlying Java
        /// object reference.
        /// </summary>
        public void Dispose()
        {
        }

        public override string ToString() => target.ToString();
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(AndroidSdk.FindClass(className))
        {
        }

        public T GetStatic<T>(string fieldName) => (T)target.GetType().GetField(fieldName).GetValue(target);

        public T CallStatic<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);
    }
}
