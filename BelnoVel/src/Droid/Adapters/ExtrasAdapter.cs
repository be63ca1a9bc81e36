using System.Collections.Generic;
using Android.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using BelnoVel.Classes;

namespace BelnoVel.Droid.Adapters
{
    /// <summary>
    /// Adapter for the extras a booking can add. Each row's second child is an ImageView tagged
    /// with the extra's Value, showing whether the extra is selected. The summary adapter is
    /// taken as the screen hands it on; the screen itself refreshes the summary.
    /// </summary>
    public class ExtrasAdapter : BaseAdapter<DropdownModel>
    {
        List<DropdownModel> items;
        Activity context;

        public ExtrasAdapter(Activity context, List<DropdownModel> items, CheckoutAdapter CAdapter)
            : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override DropdownModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Returns the adapter's own list, whose Selected flags the taps change.
        /// </summary>
        public List<DropdownModel> GetAllItems()
        {
            return items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DropdownModel item = items[position];
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ExtrasItemView, null);
            view.FindViewById<TextView>(Resource.Id.txtExtraDescription).Text = item.Description;
            ImageView Selected = view.FindViewById<ImageView>(Resource.Id.imgExtraSelected);
            Selected.Tag = item.Value;
            Selected.SetImageDrawable(ContextCompat.GetDrawable(context, item.Selected ? Resource.Drawable.ButtonTypeServicesOn : Resource.Drawable.ButtonTypeServicesOff));
            return view;
        }
    }
}
