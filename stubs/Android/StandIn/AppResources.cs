// Stand-in for the Android resource system (android.content.res.Resources, aapt's generated ids
// and the layout inflater's XML reading): reads the app assembly's Resource class and its embedded
// layout/*.xml, values/strings.xml, values/colors.xml and AndroidManifest.xml. Internal.

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
    /// <summary>The app's resources: ids and names in its Resource class, and the embedded XML files.</summary>
    internal static class AppResources
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly ConcurrentDictionary<(Assembly, string), Dictionary<string, int>> Ids = new ConcurrentDictionary<(Assembly, string), Dictionary<string, int>>();
        private static readonly ConcurrentDictionary<(Assembly, string), XDocument> Documents = new ConcurrentDictionary<(Assembly, string), XDocument>();

        /// <summary>The name of a resource id in a Resource kind ("Id", "Layout", "String", "Color",
        /// "Drawable"), or null.</summary>
        internal static string NameOf(string kind, int id) => Table(kind).FirstOrDefault(pair => pair.Value == id).Key;

        internal static int? IdOf(string kind, string name) => Table(kind).TryGetValue(name, out var id) ? id : null;

        internal static string GetString(int id) => Value("strings", "string", NameOf("String", id)) ?? throw NotFound("String", id);

        /// <summary>The ARGB value of a colour resource (#RRGGBB or #AARRGGBB).</summary>
        internal static int GetColor(int id)
        {
            var hex = Value("colors", "color", NameOf("Color", id))?.Trim().TrimStart('#') ?? throw NotFound("Color", id);
            return unchecked((int)(uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture) | (hex.Length == 6 ? 0xFF000000 : 0)));
        }

        /// <summary>An attribute of the manifest's root element, or null.</summary>
        internal static string Manifest(XName attribute) => Load("AndroidManifest.xml")?.Root?.Attribute(attribute)?.Value;

        /// <summary>Builds the views of a layout; attaches them to root when asked (and then returns root).</summary>
        internal static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
        {
            var name = NameOf("Layout", layoutId) ?? throw new InflateException("Resource ID #0x" + layoutId.ToString("x") + " is not a layout in the app's Resource.Layout");
            var document = Load("layout/" + name + ".xml") ?? throw new InflateException("No embedded resource layout/" + name + ".xml");
            var view = Build(context, document.Root, name);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        internal static Exception NotFound(string kind, int id) => new InvalidOperationException("Resources.NotFoundException: " + kind + " resource ID #0x" + id.ToString("x"));

        /// <summary>A view for an element (a plain name is an Android.Widget or Android.Views type, a dotted
        /// one a full type name) with its id, text, hint and visibility, and its children.</summary>
        private static View Build(Context context, XElement element, string layout)
        {
            var name = element.Name.LocalName;
            var type = (name.Contains('.') ? typeof(View).Assembly.GetType(name) ?? Phone.AppAssembly?.GetType(name) : typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name))
                ?? throw new InflateException("layout/" + layout + ".xml: Error inflating class " + name);
            var view = (View)Activator.CreateInstance(type, context);
            string Attribute(string attribute) => element.Attribute(AndroidNs + attribute)?.Value;
            if (Attribute("id") is string id)
            {
                var idName = id.Substring(id.IndexOf('/') + 1);
                view.Id = IdOf("Id", idName) ?? throw new InflateException("layout/" + layout + ".xml: Resource.Id has no " + idName);
            }
            if (view is TextView text)
            {
                text.Text = Text(Attribute("text"), layout);
                text.Hint = Text(Attribute("hint"), layout);
            }
            view.Visibility = Attribute("visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
            foreach (var child in element.Elements().Where(e => e.Name.LocalName != "requestFocus"))
            {
                (view as ViewGroup ?? throw new InflateException("layout/" + layout + ".xml: " + name + " is not a ViewGroup")).AddView(Build(context, child, layout));
            }
            return view;
        }

        /// <summary>An attribute's text: a @string/ reference resolved, escapes undone.</summary>
        private static string Text(string value, string layout) => value == null ? null
            : value.StartsWith("@string/") ? Value("strings", "string", value.Substring(8)) ?? throw new InflateException("layout/" + layout + ".xml: values/strings.xml has no " + value.Substring(8))
            : Unescape(value);

        private static Dictionary<string, int> Table(string kind) => Ids.GetOrAdd((Phone.AppAssembly, kind), key =>
            key.Item1?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null)?.GetNestedType(kind)?
                .GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)).ToDictionary(f => f.Name, f => (int)f.GetValue(null))
            ?? new Dictionary<string, int>());

        /// <summary>The text of a named element of values/FILE.xml, escapes undone; null when none.</summary>
        private static string Value(string file, string element, string name)
        {
            var value = Load("values/" + file + ".xml")?.Root?.Elements(element).FirstOrDefault(e => name != null && (string)e.Attribute("name") == name)?.Value;
            return value == null ? null : Unescape(value);
        }

        private static XDocument Load(string resource) => Phone.AppAssembly == null ? null : Documents.GetOrAdd((Phone.AppAssembly, resource), key =>
        {
            using var stream = key.Item1.GetManifestResourceStream(key.Item2);
            return stream == null ? null : XDocument.Load(stream);
        });

        private static string Unescape(string text) => text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\@", "@");
    }
}
