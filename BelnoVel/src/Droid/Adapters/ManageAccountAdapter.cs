/*
 * Lists account entries, each with a delete image. Tapping the image reads keyed tags from it and,
 * for an address or payment-method type, calls the matching view model with the user id and item
 * id. It then removes the matching entry from the shared list and refreshes the rows. The click
 * handler is attached only when a row is first inflated, so recycled rows keep one subscription
 * and depend on the tags refreshed in GetView. A type that matches neither branch does nothing.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using ZalraNor;
using BelnoVel.Classes;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Adapters
{
    public class ManageAccountAdapter : BaseAdapter<ManageAccountMenuItemModel>
    {
        /// <summary>
        /// Held by reference, so entries removed in ImageClick also disappear from the caller's
        /// list.
        /// </summary>
        List<ManageAccountMenuItemModel> items;
        Activity context;

        public ManageAccountAdapter(Activity context, List<ManageAccountMenuItemModel> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }


        public override ManageAccountMenuItemModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ManageAccountMenuItemModel item = items[position];
            View view = convertView;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ManageAccountMenuItemView, null);
                // Subscribing only at inflation keeps a recycled row from collecting one extra
                // handler per reuse.
                view.FindViewById<ImageView>(Resource.Id.imgManageAccountMenuItemDelete).Click += ImageClick;
            }
            // The row is filled on every call, since a recycled row is handed back after a delete.
            // Type, item id and user id are stored as keyed tags on the delete image, so the
            // shared click handler can tell rows apart without knowing their position.
            view.FindViewById<TextView>(Resource.Id.txtManageAccountMenuItemName).Text = item.ManageAccountMenuItemName;
            view.FindViewById<TextView>(Resource.Id.txtManageAccountMenuItemDescription).Text = item.ManageAccountMenuItemDescription;
            ImageView imageView = view.FindViewById<ImageView>(Resource.Id.imgManageAccountMenuItemDelete);
            imageView.SetTag(Resource.String.ManageAccountMenuItemType, item.ManageAccountMenuItemType);
            imageView.SetTag(Resource.String.ManageAccountMenuItemId, item.ManageAccountMenuItemID);
            imageView.SetTag(Resource.String.ManageAccountUserId, item.ManageAccountUserID);
            return view;
        }

        private void ImageClick(object sender, System.EventArgs e)
        {
            ImageView img = (ImageView)sender;
            // The three values are read back with the same resource keys GetView used to store
            // them.
            string type = (string)img.GetTag(Resource.String.ManageAccountMenuItemType);
            string id = (string)img.GetTag(Resource.String.ManageAccountMenuItemId);
            string userid = (string)img.GetTag(Resource.String.ManageAccountUserId);
            // The type is compared against Global values, and the first match decides which view
            // model runs.
            if (type.Equals(Global.ManageAccountAddress))
            {
                UserAddressesVM VM = new UserAddressesVM(userid, id);
                VM.ManageAccountUpdateUserAddresses();
                // The tag text is turned into a number to find the entry. For example, tag "12"
                // matches the entry whose ID is 12. Convert.ToInt32 throws a FormatException on
                // non-numeric text.
                int ReturnedID = System.Convert.ToInt32(id);
                // Only the first entry with that ID is removed.
                ManageAccountMenuItemModel item = items.Where(s => s.ManageAccountMenuItemID == ReturnedID).FirstOrDefault();
                items.Remove(item);
                // Redraws the list so that Count and the visible rows reflect the removal.
                NotifyDataSetChanged();
                return;
            }
            else if (type.Equals(Global.ManageAccountPaymentMethod))
            {
                PaymentMethodsVM VM = new PaymentMethodsVM(userid, id);
                // No result from the view model call is checked, so the entry leaves the list once
                // the call returns.
                VM.ManageAccountUpdateUserPaymentMethods();
                int ReturnedID = System.Convert.ToInt32(id);
                ManageAccountMenuItemModel item = items.Where(s => s.ManageAccountMenuItemID == ReturnedID).FirstOrDefault();
                items.Remove(item);
                NotifyDataSetChanged();
            }
        }
    }
}
