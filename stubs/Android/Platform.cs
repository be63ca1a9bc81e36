// Stand-in for the smaller Mono.Android namespaces the app uses: Android.Net (connectivity),
// Android.Database (DataSetObserver), Android.Text (InputTypes), Android.Graphics and
// Android.Graphics.Drawables; and the namespaces the app only imports (Android.Runtime,
// Android.Provider, Android.Hardware.Input, Android.Net.Wifi, Android.Util), which hold an
// internal placeholder.

using System;
using Android.StandIn;

namespace Android.Net
{
    /// <summary>Stands in for android.net.ConnectivityManager: online unless the host set the device offline.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager() { }
        public NetworkInfo ActiveNetworkInfo => Phone.Online ? new NetworkInfo() : null;
    }

    /// <summary>Stands in for android.net.NetworkInfo: a connected network.</summary>
    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo() { }
        public bool IsConnected => true;
    }
}

namespace Android.Net.Wifi { internal static class NamespacePlaceholder { } }
namespace Android.Runtime { internal static class NamespacePlaceholder { } }
namespace Android.Provider { internal static class NamespacePlaceholder { } }
namespace Android.Hardware.Input { internal static class NamespacePlaceholder { } }
namespace Android.Util { internal static class NamespacePlaceholder { } }

namespace Android.Database
{
    /// <summary>Stands in for android.database.DataSetObserver: told when an adapter's data changes.</summary>
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}

namespace Android.Text
{
    /// <summary>Stands in for android.text.InputType's values.</summary>
    [Flags]
    public enum InputTypes { ClassText = 1, ClassNumber = 2, ClassPhone = 3, TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80, TextFlagMultiLine = 0x20000 }
}

namespace Android.Graphics
{
    /// <summary>Stands in for Android.Graphics.Color: an ARGB colour.</summary>
    public struct Color(int argb)
    {
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public int ToArgb() => argb;
    }

    /// <summary>Stands in for android.graphics.Typeface.</summary>
    public class Typeface : Java.Lang.Object { private Typeface() { } }

    /// <summary>Stands in for Typeface's styles.</summary>
    public enum TypefaceStyle { Normal, Bold, Italic, BoldItalic }

    /// <summary>Stands in for Paint's flags.</summary>
    [Flags]
    public enum PaintFlags { AntiAlias = 1, UnderlineText = 8, StrikeThruText = 16 }
}

namespace Android.Graphics.Drawables
{
    /// <summary>Stands in for android.graphics.drawable.Drawable: remembers its drawable resource.</summary>
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(int resourceId) => ResourceId = resourceId;
        internal int ResourceId { get; }
    }
}
