// Stands in for Android's runtime glue (Android.Runtime, the Android.Resource framework ids, Manifest) in Mono.Android.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    public interface IJavaObject : IDisposable { }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject
            => instance == null ? null : instance as T ?? throw new InvalidCastException(instance.GetType() + " -> " + typeof(T));
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    // The framework resources the app names, with their real values.
    public static class Resource
    {
        public static class Color
        {
            public const int White = 17170443;
            public const int Black = 17170444;
        }

        public static class Id
        {
            public const int Button1 = 16908313;
            public const int Content = 16908290;
            public const int Home = 16908332;
            public const int Message = 16908299;
            public const int Text1 = 16908308;
            public const int Title = 16908310;
        }

        public static class Layout
        {
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleSpinnerItem = 17367048;
        }
    }
}
