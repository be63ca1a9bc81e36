/*
 * Lists a booking's details in a ListView, one BookingDetailSDItemView row per item, each showing
 * the quantity next to the text Global's resources hold under the item's Description key.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BelnoVel.Classes;

namespace BelnoVel.Droid.Adapters
{
    /// <summary>
    /// Adapter for a booking's details: the quantity and the description, a Global key.
    /// </summary>
    public class BookingDetailSDAdapter : BaseAdapter<BookingDetailSDMenuItemModel>
    {
        List<BookingDetailSDMenuItemModel> items;
        Activity context;
        /// <summary>
        /// Resolves Description keys to display text; a key Global lacks gives null, leaving that
        /// row's description empty.
        /// </summary>
        System.Resources.ResourceManager RM = new System.Resources.ResourceManager(typeof(ZalraNor.Global));

        public BookingDetailSDAdapter(Activity context, List<BookingDetailSDMenuItemModel> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override BookingDetailSDMenuItemModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            BookingDetailSDMenuItemModel item = items[position];
            // A recycled row is reused and both of its text views are overwritten, so no text from
            // another item remains.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.BookingDetailSDItemView, null);
            // Quantity is shown exactly as the string arrives, with no formatting or unit.
            view.FindViewById<TextView>(Resource.Id.txtBookingDetailSDQuantity).Text = item.Quantity;
            view.FindViewById<TextView>(Resource.Id.txtBookingDetailSDDescription).Text = RM.GetString(item.Description);
            return view;
        }
    }
}
