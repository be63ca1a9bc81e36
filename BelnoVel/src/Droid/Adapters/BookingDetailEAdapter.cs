/*
 * Lists a booking's extras in a ListView, one BookingDetailEItemView row per item, showing the
 * text that Global's resources hold under each item's Description key.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BelnoVel.Classes;

namespace BelnoVel.Droid.Adapters
{
    /// <summary>
    /// Adapter for a booking's extras; each description is a Global key.
    /// </summary>
    public class BookingDetailEAdapter : BaseAdapter<BookingDetailEMenuItemModel>
    {
        List<BookingDetailEMenuItemModel> items;
        Activity context;
        /// <summary>
        /// Looks up Global's strings by key; ResourceManager.GetString gives null for a key it
        /// lacks, so such a row shows no text.
        /// </summary>
        System.Resources.ResourceManager RM = new System.Resources.ResourceManager(typeof(ZalraNor.Global));

        public BookingDetailEAdapter(Activity context, List<BookingDetailEMenuItemModel> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            // Row ids are list positions, not booking data, so they carry no meaning beyond the
            // current list.
            return position;
        }

        public override BookingDetailEMenuItemModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            BookingDetailEMenuItemModel item = items[position];
            // A recycled row is kept and only its text is reset; a new one is inflated with no
            // parent.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.BookingDetailEItemView, null);
            view.FindViewById<TextView>(Resource.Id.txtBookingDetailEDescription).Text = RM.GetString(item.Description);
            return view;
        }
    }
}
