// Stand-in for Mono.Android's Android.Views namespace: View, ViewGroup, LayoutInflater, Window
// and their enums.

using System;
using System.Collections.Generic;
using Android.Content;
using Android.StandIn;

namespace Android.Views
{
    /// <summary>Stands in for android.view.View: id, tags, visibility, clicks, layout parameters and a
    /// plain measure.</summary>
    public class View(Context context) : Java.Lang.Object
    {
        public const int NoId = -1;
        private readonly Dictionary<int, Java.Lang.Object> keyedTags = new Dictionary<int, Java.Lang.Object>();
        private ViewGroup.LayoutParams layoutParameters;

        /// <summary>Raised by PerformClick (a tap).</summary>
        public event EventHandler Click;

        public Context Context => context;
        public virtual int Id { get; set; } = NoId;
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual bool Enabled { get; set; } = true;
        public IViewParent Parent { get; internal set; }

        /// <summary>The layout parameters (MatchParent by WrapContent unless set).</summary>
        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParameters ??= new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            set => layoutParameters = value;
        }

        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Top { get; set; }
        public int Bottom { get; set; }

        /// <summary>Sets a keyed tag; the key must be an app resource id.</summary>
        public virtual void SetTag(int key, Java.Lang.Object tag) => keyedTags[(key >>> 24) >= 2 ? key : throw new ArgumentException("The key must be an application-specific resource id.")] = tag;
        public virtual Java.Lang.Object GetTag(int key) => keyedTags.GetValueOrDefault(key);

        /// <summary>Raises Click; true when a handler ran.</summary>
        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>Measures: the exact size asked for, else the layout size when fixed, else 0.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            MeasuredWidth = Measured(widthMeasureSpec, LayoutParameters.Width);
            MeasuredHeight = Measured(heightMeasureSpec, LayoutParameters.Height);
        }

        public virtual void RequestLayout() { }
        public virtual void SetBackgroundResource(int resid) { }

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        private static int Measured(int spec, int size) => MeasureSpec.GetMode(spec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize(spec) : Math.Max(size, 0);

        /// <summary>Stands in for View.MeasureSpec: a size and a mode packed in an int.</summary>
        public class MeasureSpec : Java.Lang.Object
        {
            private const int ModeMask = unchecked((int)0xC0000000);
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }
    }

    /// <summary>Stands in for android.view.ViewParent.</summary>
    public interface IViewParent { }

    /// <summary>Stands in for android.view.ViewGroup: a view holding child views.</summary>
    public abstract class ViewGroup(Context context) : View(context), IViewParent
    {
        private readonly List<View> children = new List<View>();

        public int ChildCount => children.Count;
        public DescendantFocusability DescendantFocusability { get; set; }
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        /// <summary>Adds a child at the end; a child can have one parent.</summary>
        public virtual void AddView(View child)
        {
            if (child.Parent != null)
            {
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            children.Add(child);
            child.Parent = this;
        }

        public virtual void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            AddView(child);
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            children.ForEach(child => child.Parent = null);
            children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (var child in children)
            {
                if (child.FindViewTraversal(id) is View found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Stands in for ViewGroup.LayoutParams: a width and a height (pixels, MatchParent or WrapContent).</summary>
        public class LayoutParams(int width, int height) : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public int Width { get; set; } = width;
            public int Height { get; set; } = height;
        }

        /// <summary>Stands in for ViewGroup.MarginLayoutParams (margins are not laid out).</summary>
        public class MarginLayoutParams(int width, int height) : LayoutParams(width, height)
        {
            public void SetMargins(int left, int top, int right, int bottom) { }
        }
    }

    /// <summary>Stands in for android.view.LayoutInflater: builds views from the app's layout XML.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;
        internal LayoutInflater(Context context) => this.context = context;
        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        /// <summary>Builds a layout; attaches it to root when asked (and then returns root).</summary>
        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => AppResources.Inflate(context, resource, root, attachToRoot);
    }

    /// <summary>Stands in for android.view.Window (there is no soft keyboard here).</summary>
    public class Window : Java.Lang.Object
    {
        internal Window() { }
        public virtual void SetSoftInputMode(SoftInput mode) { }
    }

    /// <summary>Stands in for android.view.InflateException.</summary>
    public class InflateException(string message) : Java.Lang.RuntimeException(message);

    /// <summary>Stands in for View's VISIBLE, INVISIBLE and GONE.</summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    /// <summary>Stands in for WindowManager.LayoutParams' SOFT_INPUT_ values.</summary>
    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, AdjustResize = 0x10, AdjustPan = 0x20, AdjustNothing = 0x30 }

    /// <summary>Stands in for android.view.Gravity's values.</summary>
    [Flags]
    public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17 }

    /// <summary>Stands in for ViewGroup's FOCUS_ descendant values.</summary>
    public enum DescendantFocusability { BeforeDescendants = 0x20000, AfterDescendants = 0x40000, BlockDescendants = 0x60000 }

    /// <summary>Stands in for MeasureSpec's modes.</summary>
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }
}
