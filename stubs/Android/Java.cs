// Stand-in for the Java.* types the head touches: objects with their Java class for reflection,
// UUIDs and the Java exceptions Android throws.
using System;
using System.Linq;
using System.Reflection;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Class Class => new Class(GetType());

        public void Dispose() { }
    }

    public sealed class String { }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class SecurityException : Exception
    {
        public SecurityException(string message) : base(message) { }
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message) { }
    }

    /// <summary>A Java class seen through the .NET type that stands in for it; its methods are found by name, ignoring case.</summary>
    public sealed class Class
    {
        private readonly Type type;

        internal Class(Type type) => this.type = type;

        public static Class FromType(Type type) => new Class(type);

        public static Class ForName(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase));
            return type != null ? new Class(type) : throw new ClassNotFoundException(className);
        }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == (parameterTypes?.Length ?? 0));
            return method != null ? new Reflect.Method(method) : throw new Exception("NoSuchMethodException: " + name);
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method
    {
        private readonly System.Reflection.MethodInfo method;

        internal Method(System.Reflection.MethodInfo method) => this.method = method;

        public object Invoke(object obj, params object[] args) => method.Invoke(method.IsStatic ? null : obj, args ?? Array.Empty<object>());
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid value;

        private UUID(Guid value) => this.value = value;

        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => value.ToString();

        public override bool Equals(object obj) => obj is UUID other && other.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }
}

namespace Android.OS
{
    public class ParcelUuid : Java.Lang.Object
    {
        public ParcelUuid(Java.Util.UUID uuid) => Uuid = uuid;

        public Java.Util.UUID Uuid { get; }
    }
}
