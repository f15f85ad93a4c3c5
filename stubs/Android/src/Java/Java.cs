// Stand-in for Java.Lang.Object, Java.Lang.String and Java.Interop.ExportAttribute (Mono.Android,
// Java.Interop): the base of every bound Android object, a boxed Java string, and the attribute
// that exports a C# method to JavaScript under a name.
using System;
using System.Threading;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        static long lastHandle;

        public Object()
        {
            Handle = new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        /// <summary>The peer's handle; zero once the object is disposed.</summary>
        public IntPtr Handle { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            Handle = IntPtr.Zero;
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : System.Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
