// Stand-in for Mono.Android's Java.Lang, Java.IO and Android.Runtime: the base of Java peer objects, files.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { }

    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Java.Lang
{
    /// <summary>
    /// No Java handle backs these peers: the handle and transfer arguments are ignored and Dispose
    /// frees nothing, unlike Mono.Android.
    /// </summary>
    public class Object : Android.Runtime.IJavaObject
    {
        public Object() { }
        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public void Dispose() { }
    }

    public sealed class String : Object
    {
        readonly string value;
        public String(string value) => this.value = value;
        public override string ToString() => value;
    }
}

namespace Java.IO
{
    public class File : Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);
        public string AbsolutePath { get; }
    }
}
