// Stand-in for the Java.* bindings of Mono.Android: the Java base object, the Java streams the
// print adapter copies through, Java.Util.Random and the Java.Interop export attribute.
using System;
using System.IO;

namespace Java.Lang
{
    /// <summary>The base of every bound Java object: here only its disposal.</summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class RuntimeException : System.Exception
    {
        public RuntimeException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public class Random : Java.Lang.Object
    {
        readonly System.Random _random = new System.Random();

        /// <summary>A random number from 0 (inclusive) to bound (exclusive).</summary>
        public int NextInt(int bound) => _random.Next(bound);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname) => AbsolutePath = System.IO.Path.GetFullPath(pathname);

        public string AbsolutePath { get; }
    }

    /// <summary>An open file of the device, as the print framework hands it to an adapter.</summary>
    public class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path) => Path = path;

        internal string Path { get; }
    }

    public abstract class InputStream : Java.Lang.Object
    {
        /// <summary>Reads up to buffer.Length bytes; -1 at the end of the stream.</summary>
        public abstract int Read(byte[] buffer);

        public virtual void Close() { }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public abstract void Write(byte[] buffer, int offset, int count);

        public virtual void Close() { }
    }

    public class ByteArrayInputStream : InputStream
    {
        readonly MemoryStream _stream;

        public ByteArrayInputStream(byte[] buffer) => _stream = new MemoryStream(buffer);

        public override int Read(byte[] buffer)
        {
            var read = _stream.Read(buffer, 0, buffer.Length);
            return read == 0 ? -1 : read;
        }
    }

    public class FileOutputStream : OutputStream
    {
        readonly FileStream _stream;

        public FileOutputStream(FileDescriptor fd) => _stream = new FileStream(fd.Path, FileMode.Create, FileAccess.Write);

        public override void Write(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);

        public override void Close() => _stream.Dispose();
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method that Java code (here the WebView's JavaScript bridge) may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
    }
}
