// Stand-in for the Android support libraries (Xamarin.Android.Support.v4 and .v7.AppCompat:
// Android.Support.V4.Content, Android.Support.V4.App, Android.Support.V4.Widget,
// Android.Support.V7.App) and for Refractored.Controls (CircleImageView).

using Android.Content;
using Android.Graphics.Drawables;
using Android.StandIn;

namespace Android.Support.V4.Content
{
    /// <summary>Stands in for android.support.v4.content.ContextCompat.</summary>
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>A drawable resource of the app; an id Resource.Drawable lacks is not found.</summary>
        public static Drawable GetDrawable(Context context, int id) => new Drawable(AppResources.NameOf("Drawable", id) != null ? id : throw AppResources.NotFound("Drawable", id));

        /// <summary>The ARGB value of a colour resource (values/colors.xml).</summary>
        public static int GetColor(Context context, int id) => AppResources.GetColor(id);
    }
}

namespace Android.Support.V4.App
{
    /// <summary>Stands in for android.support.v4.app.FragmentActivity (fragments are not used).</summary>
    public class FragmentActivity : Android.App.Activity { }
}

namespace Android.Support.V4.Widget { internal static class NamespacePlaceholder { } }

namespace Android.Support.V7.App
{
    /// <summary>Stands in for android.support.v7.app.AppCompatActivity.</summary>
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity { }
}

namespace Refractored.Controls
{
    /// <summary>Stands in for Refractored.Controls.CircleImageView (an image view drawn round).</summary>
    public class CircleImageView(Context context) : Android.Widget.ImageView(context) { }
}
