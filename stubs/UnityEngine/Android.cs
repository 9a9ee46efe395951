// Stand-in for UnityEngine's AndroidJavaObject, AndroidJavaClass and AndroidJavaProxy: there is no JVM, so calls are recorded (Unity is not rebuilt here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>One call that reached the Java side: the class, the method ("&lt;init&gt;" for a constructor) and its arguments.</summary>
    public struct JavaCall
    {
        public string className;
        public string method;
        public object[] args;
    }

    /// <summary>Records every call in Calls and returns the default value; an object result is a new recording object.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<JavaCall> Calls = new List<JavaCall>();

        private readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Record("<init>", args);
        }

        private void Record(string method, object[] args)
        {
            lock (Calls)
            {
                Calls.Add(new JavaCall { className = className, method = method, args = args });
            }
        }

        private ReturnType Result<ReturnType>(string member)
        {
            return typeof(AndroidJavaObject).IsAssignableFrom(typeof(ReturnType))
                ? (ReturnType)(object)new AndroidJavaObject(className + "." + member)
                : default;
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Result<ReturnType>(methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Record(methodName, args);
            return Result<ReturnType>(methodName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Record(fieldName, new object[0]);
            return Result<FieldType>(fieldName);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>Java calls reach Invoke, which calls the proxy's method of that name.</summary>
    public class AndroidJavaProxy
    {
        public readonly string javaInterfaceName;

        public AndroidJavaProxy(string javaInterface)
        {
            javaInterfaceName = javaInterface;
        }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            return method.Invoke(this, args) as AndroidJavaObject;
        }
    }
}
