/*
 * Feeds a list of service items to an Android list view, turning each item into a row that shows
 * its description and an icon chosen by the item's ID. The list control reads Count and then calls
 * GetView for each visible position. GetView inflates a row layout only when no recycled view is
 * handed in, and caches the row's two child views in a holder stored on the view's Tag, so reused
 * rows skip the lookups. Rows for items that are not available are blanked instead of filled.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BelnoVel.Classes;

namespace BelnoVel.Droid.Adapters
{
    public class ServicesPageAdapter : BaseAdapter<ServiceItemModel>
    {

        /// <summary>
        /// The caller's list is held by reference, not copied, so Count and the indexer read it
        /// live and see later changes to it on the next query.
        /// </summary>
        private List<ServiceItemModel> items;
        private Activity context;
        /// <summary>
        /// Holds the drawable resource ID picked during the current GetView call; the switch writes
        /// it before each use, so no value carries over between rows.
        /// </summary>
        private int IdImageService;

        public ServicesPageAdapter(Activity context, List<ServiceItemModel> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }

        /// <summary>
        /// The row ID is the position itself, so an item's ID changes if items ahead of it are
        /// added or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Reads straight from the list; a position outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException from List&lt;T&gt;.
        /// </summary>
        public override ServiceItemModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            // Follows the list's current size, so the row count changes as soon as the caller's
            // list does.
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            ViewHolderItem holder;

            if (view == null)
            {
                // Inflated with a null root, so the new row is returned unattached and the list
                // control adds it to the parent itself.
                view = context.LayoutInflater.Inflate(Resource.Layout.bubble_address_primary_item, null);
                holder = new ViewHolderItem();
                holder.txtServiceName = view.FindViewById<TextView>(Resource.Id.txtNameService);
                holder.imgService = view.FindViewById<ImageView>(Resource.Id.imgService);
                // The holder rides on the view's Tag, so a reused view gives back its child views
                // without another FindViewById.
                view.Tag = holder;
            }
            else
            {
                // A view passed back for reuse was built by the branch above, so its Tag holds a
                // ViewHolderItem and the cast succeeds.
                holder = (ViewHolderItem)view.Tag;
            }

            // Only available services get text and an icon; an unavailable row clears both views,
            // so a recycled view shows nothing of its earlier row.
            if (this.items[position].Available == true)
            {
                holder.txtServiceName.Text = this.items[position].Description;

                // Maps the service ID to a drawable resource ID passed to SetImageResource.
                // Several IDs share a value: 14, 16, 26 and 43 all get the same one. Any ID not
                // listed, such as 5, takes the default, which is also the value for 3 and 9.
                switch (this.items[position].ID)
                {
                    case 1:
                        IdImageService = 2130837677;
                        break;
                    case 2:
                        IdImageService = 2130837692;
                        break;
                    case 3:
                        IdImageService = 2130837641;
                        break;
                    case 7:
                        IdImageService = 2130837679;
                        break;
                    case 9:
                        IdImageService = 2130837641;
                        break;
                    case 10:
                        IdImageService = 2130837694;
                        break;
                    case 11:
                        IdImageService = 2130837660;
                        break;
                    case 12:
                        IdImageService = 2130837711;
                        break;
                    case 13:
                        IdImageService = 2130837683;
                        break;
                    case 14:
                        IdImageService = 2130837700;
                        break;
                    case 16:
                        IdImageService = 2130837700;
                        break;
                    case 17:
                        IdImageService = 2130837645;
                        break;
                    case 18:
                        IdImageService = 2130837638;
                        break;
                    case 19:
                        IdImageService = 2130837703;
                        break;
                    case 20:
                        IdImageService = 2130837670;
                        break;
                    case 21:
                        IdImageService = 2130837678;
                        break;
                    case 26:
                        IdImageService = 2130837700;
                        break;
                    case 27:
                        IdImageService = 2130837707;
                        break;
                    case 28:
                        IdImageService = 2130837652;
                        break;
                    case 29:
                        IdImageService = 2130837645;
                        break;
                    case 30:
                        IdImageService = 2130837644;
                        break;
                    case 31:
                        IdImageService = 2130837702;
                        break;
                    case 32:
                        IdImageService = 2130837679;
                        break;
                    case 33:
                        IdImageService = 2130837637;
                        break;
                    case 34:
                        IdImageService = 2130837645;
                        break;
                    case 35:
                        IdImageService = 2130837645;
                        break;
                    case 36:
                        IdImageService = 2130837694;
                        break;
                    case 37:
                        IdImageService = 2130837670;
                        break;
                    case 38:
                        IdImageService = 2130837696;
                        break;
                    case 39:
                        IdImageService = 2130837693;
                        break;
                    case 40:
                        IdImageService = 2130837638;
                        break;
                    case 41:
                        IdImageService = 2130837638;
                        break;
                    case 43:
                        IdImageService = 2130837700;
                        break;
                    case 44:
                        IdImageService = 2130837663;
                        break;
                    case 45:
                        IdImageService = 2130837663;
                        break;
                    case 46:
                        IdImageService = 2130837688;
                        break;
                    case 47:
                        IdImageService = 2130837677;
                        break;
                    case 49:
                        IdImageService = 2130837697;
                        break;
                    default:
                        IdImageService = 2130837641;
                        break;
                }
                // Runs for every available row, so a reused view's earlier icon is replaced.
                holder.imgService.SetImageResource(IdImageService);
            }
            else
            {
                holder.txtServiceName.Text = string.Empty;
                holder.imgService.SetImageDrawable(null);
            }
            return view;
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag in Xamarin.Android takes only Java
        /// objects.
        /// </summary>
        private class ViewHolderItem : Java.Lang.Object
        {
            public TextView txtServiceName { get; set; }
            public ImageView imgService { get; set; }
        }
    }
}
