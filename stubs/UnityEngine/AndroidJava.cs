// Stand-in for Unity's AndroidJavaObject/AndroidJavaClass: the JNI bridge, handing static-field reads and calls on to the C# stand-ins of the Java classes (EvdeRoSdk/).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What the bridge sees of a Java class or object: static fields by name and methods by name.</summary>
    internal interface IJavaObject
    {
        object GetStatic(string fieldName);
        object Call(string methodName, object[] args);
    }

    public class AndroidJavaObject
    {
        readonly IJavaObject target;

        internal AndroidJavaObject(IJavaObject target) { this.target = target; }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object value = target.GetStatic(fieldName);
            if (value is IJavaObject o) value = new AndroidJavaObject(o);
            return (FieldType)value;
        }

        public void Call(string methodName, params object[] args)
        {
            target.Call(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            object value = target.Call(methodName, args);
            if (value is IJavaObject o) value = new AndroidJavaObject(o);
            return (ReturnType)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        // the Java classes this stand-in device has
        static readonly Dictionary<string, IJavaObject> classes = new Dictionary<string, IJavaObject>
        {
            ["com.evdero.sdks.SdkManager"] = EvdeRoSdk.JavaSdk.SdkManagerClass,
        };

        public AndroidJavaClass(string className) : base(Find(className)) { }

        static IJavaObject Find(string className)
        {
            if (classes.TryGetValue(className, out var c)) return c;
            throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
        }
    }
}
