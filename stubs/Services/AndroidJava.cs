// Stand-in for UnityEngine's Java bridge (AndroidJavaClass/Object): there is no Java VM off Android, so making one fails.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected AndroidJavaObject(string className) { throw new PlatformNotSupportedException("No Java VM for " + className); }

        public void Call(string methodName, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
