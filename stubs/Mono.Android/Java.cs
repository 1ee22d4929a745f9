// Stands in for Android's Java runtime classes (java.lang, java.util, java.io) as Xamarin binds them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject
    {
        internal object Value;

        public Object() { }

        public void Dispose() { }

        public override string ToString() => Value == null ? base.ToString() : Convert.ToString(Value, CultureInfo.InvariantCulture);
        public override bool Equals(object o) => Value == null ? base.Equals(o) : o is Object j && Equals(Value, j.Value);
        public override int GetHashCode() => Value == null ? base.GetHashCode() : Value.GetHashCode();
        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Object { Value = value };
        public static implicit operator Object(double value) => new Object { Value = value };
    }

    public interface ICharSequence : Android.Runtime.IJavaObject, IEnumerable<char> { }

    public sealed class String : Object, ICharSequence
    {
        public String(string s) { Value = s ?? ""; }

        public IEnumerator<char> GetEnumerator() => ((string)Value).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
}

namespace Java.Util
{
    public class ArrayList : Java.Lang.Object, IEnumerable<Java.Lang.Object>
    {
        readonly List<Java.Lang.Object> items = new List<Java.Lang.Object>();

        public ArrayList() { }

        public virtual bool Add(Java.Lang.Object @object) { items.Add(@object); return true; }
        public virtual Java.Lang.Object Get(int index) => items[index];
        public virtual bool IsEmpty => items.Count == 0;
        public virtual int Size() => items.Count;
        public IEnumerator<Java.Lang.Object> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class Date : Java.Lang.Object
    {
        internal readonly DateTime Time = DateTime.Now;

        public Date() { }

        // java.util.Date.toString(): "EEE MMM dd HH:mm:ss zzz yyyy"
        public override string ToString() => Time.ToString("ddd MMM dd HH:mm:ss ", CultureInfo.InvariantCulture)
            + (TimeZoneInfo.Local.BaseUtcOffset == TimeSpan.Zero ? "UTC" : "GMT" + Time.ToString("zzz", CultureInfo.InvariantCulture)) + Time.ToString(" yyyy", CultureInfo.InvariantCulture);
    }

    public class Random : Java.Lang.Object
    {
        public Random() { }
    }
}

namespace Java.Util.Jar
{
    public class Attributes : Java.Lang.Object { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";
        readonly string path;

        public File(string pathname) { path = pathname; }
        public File(string parent, string child) { path = System.IO.Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent.path, child) { }

        public virtual string AbsolutePath => System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), path);
        public virtual string CanonicalPath => System.IO.Path.GetFullPath(path);

        public override string ToString() => path;
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public virtual void Write(byte[] buffer) { }
        public virtual void Close() { }
    }

    public class FileOutputStream : OutputStream
    {
        readonly string path;

        public FileOutputStream(File file) { path = file.AbsolutePath; System.IO.File.WriteAllBytes(path, new byte[0]); }

        public override void Write(byte[] buffer)
        {
            using var s = new System.IO.FileStream(path, System.IO.FileMode.Append);
            s.Write(buffer, 0, buffer.Length);
        }
    }
}
