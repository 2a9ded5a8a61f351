// Stand-in for Unity's Java bridge (UnityEngine): there is no device, so every call is recorded for the host.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _class;

        public AndroidJavaObject(string className, params object[] args)
        {
            _class = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Result<T>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Record(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Result<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Result<T>(fieldName, new object[0]);
        }

        public void Dispose() { }

        public override string ToString()
        {
            return _class;
        }

        private void Record(string member, object[] args)
        {
            Engine.Record("android " + _class + "." + member + "(" + string.Join(", ", args) + ")");
        }

        // A Java object comes back as a new stand-in named after where it came from; anything else as the default.
        private T Result<T>(string member, object[] args)
        {
            Record(member, args);
            if (typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(_class + "." + member);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
