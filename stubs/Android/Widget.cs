// Stand-in for Mono.Android's Android.Widget namespace: text views, buttons, images, layouts,
// lists, spinners, number pickers, adapters and toasts.

using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.StandIn;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    /// <summary>Stands in for android.widget.TextView (styling is not drawn).</summary>
    public class TextView(Context context) : View(context)
    {
        private string text = "";

        /// <summary>The text; never null (null sets it empty).</summary>
        public string Text { get => text; set => text = value ?? ""; }
        public string Hint { get; set; }
        public PaintFlags PaintFlags { get; set; }
        public virtual GravityFlags Gravity { get; set; }
        public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;
        public void SetTextColor(Color color) { }
        public void SetHintTextColor(Color color) { }
        public virtual void SetTypeface(Typeface tf, TypefaceStyle style) { }
        public virtual void SetSingleLine(bool singleLine) { }
        public virtual void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
    }

    /// <summary>Stands in for android.widget.EditText.</summary>
    public class EditText(Context context) : TextView(context) { }

    /// <summary>Stands in for android.widget.Button.</summary>
    public class Button(Context context) : TextView(context) { }

    /// <summary>Stands in for android.widget.ImageView: remembers the drawable resource it shows.</summary>
    public class ImageView(Context context) : View(context)
    {
        /// <summary>The drawable resource id shown, or 0 (host side).</summary>
        internal int ImageResource { get; private set; }
        public virtual void SetImageResource(int resId) => ImageResource = resId;
        public virtual void SetImageDrawable(Drawable drawable) => ImageResource = drawable?.ResourceId ?? 0;
    }

    /// <summary>Stands in for android.widget.FrameLayout.</summary>
    public class FrameLayout(Context context) : ViewGroup(context) { }

    /// <summary>Stands in for android.widget.ScrollView.</summary>
    public class ScrollView(Context context) : FrameLayout(context) { }

    /// <summary>Stands in for android.widget.RelativeLayout.</summary>
    public class RelativeLayout(Context context) : ViewGroup(context) { }

    /// <summary>Stands in for android.widget.LinearLayout.</summary>
    public class LinearLayout(Context context) : ViewGroup(context)
    {
        /// <summary>Stands in for LinearLayout.LayoutParams.</summary>
        public new class LayoutParams(int width, int height) : MarginLayoutParams(width, height) { }
    }

    /// <summary>Stands in for android.widget.AdapterView: a view whose children come from an adapter.</summary>
    public abstract class AdapterView(Context context) : ViewGroup(context)
    {
        public const int InvalidPosition = -1;
        public const long InvalidRowId = long.MinValue;

        /// <summary>Raised by PerformItemClick.</summary>
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public virtual int Count => RawAdapter?.Count ?? 0;
        public virtual int SelectedItemPosition => InvalidPosition;
        public virtual long SelectedItemId => InvalidRowId;
        internal abstract IAdapter RawAdapter { get; }

        /// <summary>Raises ItemClick for a row; true when a handler ran.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return ItemClick != null;
        }

        /// <summary>Stands in for the arguments of AdapterView.OnItemClickListener.</summary>
        public class ItemClickEventArgs(AdapterView parent, View view, int position, long id) : EventArgs
        {
            public AdapterView Parent => parent;
            public View View => view;
            public int Position => position;
            public long Id => id;
        }
    }

    /// <summary>Stands in for android.widget.ListView: its children are the rows its adapter's GetView
    /// builds, in a layout pass posted to the UI thread after the adapter is set or notifies a change
    /// (then each row's old view is offered back as convertView).</summary>
    public class ListView : AdapterView
    {
        private readonly Observer observer;
        private IListAdapter adapter;
        private bool layoutPending;
        private bool recycle;

        public ListView(Context context) : base(context) => observer = new Observer(() => RequestRows(true));

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter?.UnregisterDataSetObserver(observer);
                adapter = value;
                adapter?.RegisterDataSetObserver(observer);
                RequestRows(false);
            }
        }

        public int DividerHeight { get; set; } = 1;
        internal override IAdapter RawAdapter => adapter;

        private void RequestRows(bool recycleRows)
        {
            recycle = (!layoutPending || recycle) && recycleRows;
            if (!layoutPending)
            {
                layoutPending = true;
                MainLooper.Post(Rebuild);
            }
        }

        private void Rebuild()
        {
            layoutPending = false;
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).ToList();
            RemoveAllViews();
            for (var i = 0; i < (adapter?.Count ?? 0); i++)
            {
                var row = adapter.GetView(i, recycle && i < old.Count ? old[i] : null, this);
                (row.Parent as ViewGroup)?.RemoveView(row);
                AddView(row);
            }
        }
    }

    /// <summary>Stands in for android.widget.Spinner: one child, the selected row's view.</summary>
    public class Spinner : AdapterView
    {
        private readonly Observer observer;
        private ISpinnerAdapter adapter;
        private int selected = InvalidPosition;

        public Spinner(Context context) : base(context) => observer = new Observer(() =>
        {
            selected = Count == 0 ? InvalidPosition : Math.Clamp(selected, 0, Count - 1);
            Refresh(true);
        });

        /// <summary>The adapter; setting it selects the first item.</summary>
        public ISpinnerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter?.UnregisterDataSetObserver(observer);
                adapter = value;
                adapter?.RegisterDataSetObserver(observer);
                selected = Count > 0 ? 0 : InvalidPosition;
                Refresh(false);
            }
        }

        public override int SelectedItemPosition => selected;
        public override long SelectedItemId => selected >= 0 ? adapter.GetItemId(selected) : InvalidRowId;
        internal override IAdapter RawAdapter => adapter;

        /// <summary>Selects a position (ignored when out of range).</summary>
        public virtual void SetSelection(int position)
        {
            if (position >= 0 && position < Count && position != selected)
            {
                selected = position;
                Refresh(true);
            }
        }

        private void Refresh(bool recycle)
        {
            var old = GetChildAt(0);
            RemoveAllViews();
            if (selected >= 0 && adapter.GetView(selected, recycle ? old : null, this) is View view)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
                AddView(view);
            }
        }
    }

    /// <summary>Stands in for android.widget.NumberPicker: a value between MinValue and MaxValue, shown
    /// through the displayed values when set.</summary>
    public class NumberPicker(Context context) : LinearLayout(context)
    {
        private int minValue, maxValue, value;
        private bool wrap = true;
        private string[] displayedValues;

        public int MinValue { get => minValue; set => this.value = Math.Max(this.value, minValue = value); }
        public int MaxValue { get => maxValue; set => this.value = Math.Min(this.value, maxValue = value); }

        /// <summary>The wheel wraps only when the range holds more than three values.</summary>
        public bool WrapSelectorWheel { get => wrap && maxValue - minValue >= 3; set => wrap = value; }

        /// <summary>The value; out of range it wraps when the wheel does, else it is clamped.</summary>
        public int Value
        {
            get => value;
            set
            {
                var range = maxValue - minValue + 1;
                this.value = WrapSelectorWheel ? minValue + ((value - minValue) % range + range) % range : Math.Min(Math.Max(value, minValue), maxValue);
            }
        }

        /// <summary>The texts shown for the values from MinValue up.</summary>
        public void SetDisplayedValues(string[] displayedValues) => this.displayedValues = displayedValues;
        public string[] GetDisplayedValues() => displayedValues;
    }

    /// <summary>Stands in for android.widget.Adapter.</summary>
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    /// <summary>Stands in for android.widget.ListAdapter.</summary>
    public interface IListAdapter : IAdapter { }

    /// <summary>Stands in for android.widget.SpinnerAdapter.</summary>
    public interface ISpinnerAdapter : IAdapter { }

    /// <summary>Tells a list or spinner that its adapter's data changed.</summary>
    internal sealed class Observer(Action changed) : DataSetObserver
    {
        public override void OnChanged() => changed();
    }

    /// <summary>Stands in for android.widget.BaseAdapter: NotifyDataSetChanged tells the list or
    /// spinner showing it.</summary>
    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> observers = new List<DataSetObserver>();

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => observers.ToList().ForEach(o => o.OnChanged());
        public virtual void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
    }

    /// <summary>Stands in for Xamarin's BaseAdapter&lt;T&gt;: an adapter with a typed indexer.</summary>
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }

    /// <summary>Stands in for Xamarin's ArrayAdapter&lt;T&gt;: each row is the given layout, whose root is
    /// a TextView showing the item's string form.</summary>
    public class ArrayAdapter<T>(Context context, int textViewResourceId, IList<T> objects) : BaseAdapter
    {
        public Context Context => context;
        public override int Count => objects.Count;
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(objects[position]);
        public override long GetItemId(int position) => position;

        /// <summary>The row: the layout (reused when given) with the item's text.</summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? AppResources.Inflate(context, textViewResourceId, parent, false);
            ((TextView)view).Text = objects[position]?.ToString();
            return view;
        }
    }

    /// <summary>Stands in for android.widget.Toast; shown toasts are recorded (Phone.Toasts).</summary>
    public class Toast : Java.Lang.Object
    {
        private string text;
        private Toast() { }
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };
        public virtual void Show() => Phone.Record(Phone.ToastList, new ToastRecord(text));
    }

    /// <summary>Stands in for Toast's LENGTH_ values.</summary>
    public enum ToastLength { Short, Long }
}
