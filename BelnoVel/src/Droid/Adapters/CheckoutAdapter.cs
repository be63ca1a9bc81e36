/*
 * Binds each CheckoutItemModel to a CheckoutItemView row, copying its preformatted strings for
 * date and hour, duration, extras price, promotional code, discount, taxes and total into the
 * row's text views. AvailableHours applies to the whole adapter, while the promotional and
 * post-work switches are read from each item.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BelnoVel.Classes;

namespace BelnoVel.Droid.Adapters
{
    /// <summary>
    /// Adapter for the checkout summary row. The duration line shows only when hours can be
    /// chosen; PostWork hides the taxes and total, which are settled after the work, and
    /// ShowPromotionalSection shows the promotional code line.
    /// </summary>
    public class CheckoutAdapter : BaseAdapter<CheckoutItemModel>
    {
        List<CheckoutItemModel> items;
        Activity context;
        /// <summary>
        /// Fixed for the adapter's lifetime; changing whether the duration shows needs a new
        /// adapter.
        /// </summary>
        bool AvailableHours;

        public CheckoutAdapter(Activity context, List<CheckoutItemModel> items, bool AvailableHours)
            : base()
        {
            this.context = context;
            this.items = items;
            this.AvailableHours = AvailableHours;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override CheckoutItemModel this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            CheckoutItemModel item = items[position];
            // A recycled row is reused, so every field and visibility below is set on each bind.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.CheckoutItemView, null);
            view.FindViewById<TextView>(Resource.Id.txtCheckoutDateHour).Text = item.SDateHour;
            TextView Duration = view.FindViewById<TextView>(Resource.Id.txtCheckoutDuration);
            Duration.Text = item.SDuration;
            // Visibility is set both ways every time because a recycled row may still carry
            // another item's state.
            Duration.Visibility = AvailableHours ? ViewStates.Visible : ViewStates.Gone;
            view.FindViewById<TextView>(Resource.Id.txtCheckoutExtraPrice).Text = item.SCExtraPrice;
            TextView PromoCode = view.FindViewById<TextView>(Resource.Id.txtCheckoutPromoCode);
            PromoCode.Text = item.SPromoCode;
            PromoCode.Visibility = item.ShowPromotionalSection ? ViewStates.Visible : ViewStates.Gone;
            view.FindViewById<TextView>(Resource.Id.txtCheckoutDiscount).Text = item.SDiscountPrice;
            TextView Taxes = view.FindViewById<TextView>(Resource.Id.txtCheckoutTaxes);
            Taxes.Text = item.STaxes;
            TextView Total = view.FindViewById<TextView>(Resource.Id.txtCheckoutTotal);
            Total.Text = item.STotal;
            // One chained assignment gives taxes and total the same state: PostWork true hides
            // both, false shows both.
            Taxes.Visibility = Total.Visibility = item.PostWork ? ViewStates.Gone : ViewStates.Visible;
            return view;
        }
    }
}
