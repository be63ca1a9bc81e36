using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using BelnoVel.Classes;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Adapters
{
    /// <summary>
    /// Adapter for referred contacts. Each row shows the email and an icon that reflects whether
    /// the referral succeeded.
    /// </summary>
    public class ReferralsAdapter : BaseAdapter<ReferralViewModel>
    {
        List<ReferralViewModel> items;
        Activity context;

        public ReferralsAdapter(Activity context, List<ReferralViewModel> items)
            : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }


        public override ReferralViewModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ReferralViewModel item = items[position];
            View view = convertView;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ReferralMenuItemView, null);
            }
            // The row is filled on every call, so a recycled row shows this item's email and
            // status icons.
            view.FindViewById<TextView>(Resource.Id.txtReferralMenuItemEmail).Text = item.Email;
            if (item.SuccessfulReferral)
            {
                view.FindViewById<ImageView>(Resource.Id.imgReferralMenuItemUserImage).SetImageResource(Resource.Drawable.round_menu_user_status_sucess_icon);
                view.FindViewById<ImageView>(Resource.Id.imgReferralMenuItemInvited).SetImageResource(Resource.Drawable.top_app_bar_account);
                // The invited image is set to Visible in the success branch and Gone in the
                // pending branch, so its visibility always matches the status of the row.
                view.FindViewById<ImageView>(Resource.Id.imgReferralMenuItemInvited).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<ImageView>(Resource.Id.imgReferralMenuItemUserImage).SetImageResource(Resource.Drawable.round_menu_user_status_pending_icon);
                view.FindViewById<ImageView>(Resource.Id.imgReferralMenuItemInvited).Visibility = ViewStates.Gone;
            }
            return view;
        }
    }
}
