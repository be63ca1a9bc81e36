/*
 * Supplies rows for a list of menu items and picks one of two row layouts by whether each item is
 * available. Available rows only show the item's image, name, icon and background colour.
 * Unavailable rows also show a "service unavailable" text and a notify button whose tag carries
 * the item's menu id. Clicking that button opens ServiceUnavailableActivity, passing the id and
 * the email string given to the constructor, with a custom transition animation. Positions double
 * as item ids.
 */
using System.Collections.Generic;
using BelnoVel.Classes;
using Android.Widget;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Content;
using Android.App;
using Android.OS;
using BelnoVel.Droid.Views;
using ZalraNor;

namespace BelnoVel.Droid.Adapters
{
    public class MainPageAdapter : BaseAdapter<MenuItemModel>
    {
        /// <summary>
        /// Held by reference from the constructor, so the adapter reads the caller's list directly
        /// through Count and the indexer.
        /// </summary>
        List<MenuItemModel> items;
        Activity context;
        /// <summary>
        /// Passed on unchanged as the SEmail extra of each intent started from a notify button.
        /// </summary>
        string EncodedClientEmail;


        public MainPageAdapter(Activity context, List<MenuItemModel> items, string SEmail)
            : base()
        {
            this.context = context;
            this.items = items;
            EncodedClientEmail = SEmail;
        }

        /// <summary>
        /// The position is the id, so an id names a row only while the list order stays the same.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }


        public override MenuItemModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MenuItemModel item = items[position];
            // Each row is inflated and filled for its own item. A recycled convertView is not
            // reused, since it may have the other layout and another category's text and images.
            View view;

            // Both branches fill image, name, icon and background from the same item fields and
            // both set the minutes text to an empty string. Only the unavailable layout has the
            // extra text and the notify button.
            if (item.Available)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.MainMenuItemView, null);
                view.FindViewById<ImageView>(Resource.Id.imgMainMenuItem_Available).SetImageResource(item.ImageServiceCategory);
                view.FindViewById<TextView>(Resource.Id.txtMainMenuItemName_Available).Text = item.ServiceName;
                view.FindViewById<TextView>(Resource.Id.txtMainMenuItemMins).Text = "";
                view.FindViewById<ImageView>(Resource.Id.imgMainMenuItemIcon).SetImageResource(item.ImageServiceCategoryIcon);
                view.FindViewById<RelativeLayout>(Resource.Id.rlMainMenuItem_Available).SetBackgroundResource(item.CColor);

            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.MainMenuItemView_ServiceUnavailable, null);
                view.FindViewById<ImageView>(Resource.Id.imgMainMenuItem_Unavailable).SetImageResource(item.ImageServiceCategory);
                view.FindViewById<TextView>(Resource.Id.txtMainMenuItemName_Unavailable).Text = item.ServiceName;
                view.FindViewById<TextView>(Resource.Id.txtMainMenuItemMins_Unavailable).Text = "";
                view.FindViewById<ImageView>(Resource.Id.imgMainMenuItemIcon_Unavailable).SetImageResource(item.ImageServiceCategoryIcon);
                view.FindViewById<TextView>(Resource.Id.txtMainMenuServiceUnavailable).Text = Global.ServiceUnavailable;
                view.FindViewById<RelativeLayout>(Resource.Id.rlMainMenuItem_Unavailable).SetBackgroundResource(item.CColor);
                // The handler is attached to a freshly inflated button each time, so no button
                // ever holds two subscriptions.
                Button BtnNotify = view.FindViewById<Button>(Resource.Id.btnNotifyMe);
                BtnNotify.Text = Global.NotifyMeWhenAvailable;
                // The menu id rides on the button itself, so one shared handler serves every
                // unavailable row and BtnNotifyClick reads it back as an int.
                BtnNotify.Tag = item.MenuID;
                BtnNotify.Click += BtnNotifyClick;
            }
            return view;
        }

        /// <summary>
        /// Builds the intent from the clicked button's tag and the stored email, then starts the
        /// activity with animation options turned into a bundle.
        /// </summary>
        private void BtnNotifyClick(object sender, System.EventArgs e)
        {
            Button btnNotify = (Button)sender;
            var Hintent = new Intent(context, typeof(ServiceUnavailableActivity));
            Hintent.PutExtra("ServiceCategory", (int)btnNotify.Tag);
            Hintent.PutExtra("SEmail", EncodedClientEmail);
            // In MakeCustomAnimation the first resource is the enter animation for the new
            // activity and the second is the exit animation for the current one.
            var Hoptions = ActivityOptions.MakeCustomAnimation(context, Resource.Animation.lefttoright, Resource.Animation.Stillness);
            var Hbundle = Hoptions.ToBundle();
            context.StartActivity(Hintent, Hbundle);
        }
    }
}
