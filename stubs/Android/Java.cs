// Stand-in for Mono.Android's Java bindings: Java.Lang (Object, Throwable, Exception,
// RuntimeException), Java.Net (MalformedURLException) and Org.Json (JSONObject).

using System;
using System.Globalization;

namespace Java.Lang
{
    /// <summary>Stands in for java.lang.Object. int, long, string and bool convert to it implicitly and
    /// back explicitly, as through Java's boxed types; app classes (view holders) derive from it.</summary>
    public class Object : IDisposable
    {
        /// <summary>The plain value a conversion boxed, else null.</summary>
        internal readonly object JavaValue;

        public Object() { }
        internal Object(object value) => JavaValue = value;

        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(string value) => value == null ? null : new Object(value);
        public static explicit operator int(Object value) => checked((int)(long)value);
        public static explicit operator long(Object value) => value.JavaValue is int or long ? Convert.ToInt64(value.JavaValue) : throw value.CastError("java.lang.Long");
        public static explicit operator bool(Object value) => value.JavaValue is bool b ? b : throw value.CastError("java.lang.Boolean");
        public static explicit operator string(Object value) => value?.ToString();

        /// <summary>The boxed value's Java string form, else the type name.</summary>
        public override string ToString() => JavaValue is bool b ? (b ? "true" : "false") : JavaValue != null ? Convert.ToString(JavaValue, CultureInfo.InvariantCulture) : GetType().FullName;

        /// <summary>Boxed values are equal by value, other objects by reference.</summary>
        public override bool Equals(object obj) => JavaValue != null && obj is Object other ? JavaValue.Equals(other.JavaValue) : ReferenceEquals(this, obj);
        public override int GetHashCode() => JavaValue?.GetHashCode() ?? base.GetHashCode();
        public void Dispose() { }

        /// <summary>The value itself when it is a Java object, else a Java object boxing it.</summary>
        internal static Object Wrap(object value) => value == null ? null : value as Object ?? new Object(value);

        private InvalidCastException CastError(string type) => new InvalidCastException("Unable to convert instance of type '" + (JavaValue?.GetType() ?? GetType()).Name + "' to type '" + type + "'.");
    }

    /// <summary>Stands in for java.lang.Throwable, which Xamarin surfaces as a .NET exception.</summary>
    public class Throwable(string message = null) : System.Exception(message);

    /// <summary>Stands in for java.lang.Exception.</summary>
    public class Exception(string message = null) : Throwable(message);

    /// <summary>Stands in for java.lang.RuntimeException.</summary>
    public class RuntimeException(string message = null) : Exception(message);
}

namespace Java.Net
{
    /// <summary>Stands in for java.net.MalformedURLException.</summary>
    public class MalformedURLException(string message = null) : Java.Lang.Exception(message);
}

namespace Org.Json
{
    /// <summary>Stands in for org.json.JSONObject: holds JSON text, which ToString gives back.</summary>
    public class JSONObject(string json = "{}") : Java.Lang.Object
    {
        public override string ToString() => json;
    }
}
