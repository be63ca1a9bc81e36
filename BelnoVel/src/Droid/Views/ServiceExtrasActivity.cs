using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using BelnoVel.ViewModels;
using ZalraNor;
using Android.Support.V4.Content;
using BelnoVel.Droid.Adapters;
using Android.Graphics.Drawables;
using BelnoVel.Classes;
using Newtonsoft.Json;
using Android.Text;
using Refractored.Controls;
using Android.Content.PM;
using Android.Provider;
using Android.Database;
using Android.Graphics;

namespace BelnoVel.Droid.Views
{
	[Activity(Label = "", Icon = "@drawable/ElriroIcon")]
	public class ServiceExtrasActivity : Activity
    {
        private UserViewModel UserModel = new UserViewModel();
        private ServiceViewModel ServiceModel = new ServiceViewModel();
        public BookingCheckoutViewModel SCheckoutModel = new BookingCheckoutViewModel();

        public CheckoutAdapter CAdapter;
        public ExtrasAdapter EAdapter;
        public UtilsMobile UM;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ServiceExtrasLayout);

            // The three models arrive as JSON strings under the extra keys "SModel", "UModel" and
            // "SCModel", and the Next button sends them on under the same keys, so any change to
            // these keys must be made on both sides.
            ServiceModel = JsonConvert.DeserializeObject<ServiceViewModel>(Intent.GetStringExtra("SModel"));
            UserModel = JsonConvert.DeserializeObject<UserViewModel>(Intent.GetStringExtra("UModel"));
            SCheckoutModel = JsonConvert.DeserializeObject<BookingCheckoutViewModel>(Intent.GetStringExtra("SCModel"));

            var cancelBtn = FindViewById<Button>(Resource.Id.cancelBtn);
            cancelBtn.Click += (sender, e) =>
            {
                Finish();
                OverridePendingTransition(0, Resource.Animation.MainActivityTransition);
            };

            // Every LServices list of every service type is merged into one flat list so the sub
            // type's description can be found by ID; if no item matches, FirstOrDefault returns
            // null and the button gets no text.
            var LItems = new List<ServiceItemModel>();
            ServiceModel.ServiceTypes.ForEach(s =>
            {
                LItems.AddRange(s.LServices);
            });

            cancelBtn.Text = LItems.Where(x => x.ID == ServiceModel.ServiceSubTypeID).Select(x => x.Description).FirstOrDefault();
            // Only category IDs 1 to 4 restyle the back button; any other ID keeps the layout's
            // own background and icons.
            switch (ServiceModel.ServiceCategoryID)
            {
                case 1:// Cleaning
                    cancelBtn.SetBackgroundResource(Resource.Drawable.CleaningServicesBackground);
                    cancelBtn.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ArrowBackWhite), null, ContextCompat.GetDrawable(this, Resource.Drawable.TopMenuIconCleaning), null);
                    break;
                case 2:// Nurses
                    cancelBtn.SetBackgroundResource(Resource.Drawable.NursesBackground);
                    cancelBtn.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ArrowBackWhite), null, ContextCompat.GetDrawable(this, Resource.Drawable.TopMenuIconNurses), null);
                    break;
                case 3:// Party
                    cancelBtn.SetBackgroundResource(Resource.Drawable.PartyServicesBackground);
                    cancelBtn.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ArrowBackWhite), null, ContextCompat.GetDrawable(this, Resource.Drawable.TopMenuIconParty), null);
                    break;
                case 4:// Personal Trainer
                    cancelBtn.SetBackgroundResource(Resource.Drawable.PTBackground);
                    cancelBtn.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ArrowBackWhite), null, ContextCompat.GetDrawable(this, Resource.Drawable.TopMenuIconPT), null);
                    break;
            }

            LabelMain = Global.Extras;
            LabelMinor = Global.ChooseExtrasYouNeed;
            // Sub type 49 alone gets its own pair of labels in place of the generic extras ones.
            if (ServiceModel.ServiceSubTypeID == 49)
            {
                LabelMain = Global.ExtraPersonalTrainer;
                LabelMinor = Global.ExtraLabelPersonalTrainer;
            }
            FindViewById<TextView>(Resource.Id.typeServiceTv).Text = LabelMain;
            FindViewById<TextView>(Resource.Id.labelMinorTv).Text = LabelMinor;

            var CheckoutListView = FindViewById<ListView>(Resource.Id.checkoutListview);

            var checkoutModel = new CheckoutItemModel();
            // StartTimeBook must have a value, or reading Value throws; the last three characters
            // of its text are cut off, so a time that prints as 09:30:00 shows as 09:30.
            checkoutModel.SDateHour = SCheckoutModel.DateBook.ToString("ddd") + " " + SCheckoutModel.DateBook.ToShortDateString() + " @ " + SCheckoutModel.StartTimeBook.Value.ToString().Remove(SCheckoutModel.StartTimeBook.Value.ToString().Length - 3);
            // The custom format groups thousands, keeps up to two decimals and puts negatives in
            // parentheses: 1234.5 gives "1,234.5" and -3 gives "(3)". With no zero placeholder, a
            // value of 0 formats as an empty string.
            checkoutModel.SDuration = SCheckoutModel.Duration.ToString("#,#.##;(#,#.##)") + " " + Global.Hours;

            // The duration is cut, not rounded, to two decimals before pricing: 2.756 becomes
            // 2.75.
            decimal TotalDuration = TruncateFunction(SCheckoutModel.Duration, 2);
            // The first price request passes an empty extras list, so the figures read below from
            // SCheckoutModel cover only the base service. Clicking an extra repeats the request
            // with the chosen extras.
            SCheckoutModel.GetServicePriceUpdate(SCheckoutModel.QID, SCheckoutModel.ServicePriceReference, SCheckoutModel.SSTypeFrequencyID, SCheckoutModel.PromoCode,
                                                 SCheckoutModel.ApplyPromoCode, TotalDuration, new List<DropdownModel>(), UserModel.Email);
            // A total of zero is shown as the service price plus tax, and the same amount is shown
            // as negative credits. The tax rate is the number before '%' in TaxPercentage, read
            // with the current culture. For example, "23%" gives 23, a factor of 1.23, and a
            // service price of 50 shows 61.5.
            if (SCheckoutModel.TotalPrice == 0)
            {
                var SNoDiscountTotal = SCheckoutModel.ServicePrice * (1 + (Convert.ToDecimal(SCheckoutModel.TaxPercentage.Split('%')[0]) / 100));
                checkoutModel.STotal = SNoDiscountTotal.ToString("#,#.##;(#,#.##)") + SCheckoutModel.CurrencyCode;
                checkoutModel.SDiscountPrice = Global.DiscountCredits + ": -" + SNoDiscountTotal.ToString("0.##") + SCheckoutModel.CurrencyCode;
            }
            else
            {
                // "0.##" prints at most two decimals and no thousands separators, so 1234.5 shows
                // as "1234.5".
                checkoutModel.STotal = ((SCheckoutModel.TotalPrice == 0) ? "0" : SCheckoutModel.TotalPrice.ToString("0.##")) + SCheckoutModel.CurrencyCode;

                if (SCheckoutModel.CreditsValueAux != 0)
                {
                    checkoutModel.SDiscountPrice = Global.DiscountCredits + ": -" + SCheckoutModel.CreditsValueAux.ToString("#,#.##;(#,#.##)") + SCheckoutModel.CurrencyCode;
                }
                else
                {
                    checkoutModel.SDiscountPrice = Global.DiscountCredits + ": 0" + SCheckoutModel.CurrencyCode;
                }
            }

            // Because the custom format prints 0 as an empty string, this test is false only when
            // SupplierExtraPrice is zero, and the else branch then writes an explicit "0".
            if (!string.IsNullOrWhiteSpace(SCheckoutModel.SupplierExtraPrice.ToString("#,#.##;(#,#.##)")))
            {
                checkoutModel.SCExtraPrice = Global.SupplierExtraPrice + ": " + SCheckoutModel.SupplierExtraPrice.ToString("#,#.##;(#,#.##)") + SCheckoutModel.CurrencyCode;
            }
            else
            {
                checkoutModel.SCExtraPrice = Global.SupplierExtraPrice + ": 0" + SCheckoutModel.CurrencyCode;

            }

            if (SCheckoutModel.DiscountPrice == 0)
            {
                checkoutModel.SPromoCode = Global.PromotionalCode + ": - - - ";
            }
            else
            {
                // The promo discount is shown with the same tax factor applied as the total, so a
                // discount of 10 with "23%" shows as -12.3.
                checkoutModel.SPromoCode = Global.PromotionalCode + ": -" + (SCheckoutModel.DiscountPrice * (1 + (Convert.ToDecimal(SCheckoutModel.TaxPercentage.Split('%')[0]) / 100))).ToString("0.##");
            }
            checkoutModel.STaxes = Global.VATCheckout + "(" + SCheckoutModel.TaxPercentage + "): " + (!String.IsNullOrEmpty(SCheckoutModel.TaxesPrice.ToString()) ? SCheckoutModel.TaxesPrice.ToString("0.##") : "0") + SCheckoutModel.CurrencyCode;
            checkoutModel.PostWork = SCheckoutModel.PostWork;

            // The checkout list always holds exactly one row. AddedListClickExtra reads it back
            // through CAdapter[0] and edits it in place.
            CAdapter = new CheckoutAdapter(this, new List<CheckoutItemModel>() { checkoutModel }, SCheckoutModel.AvailableHours);
            CheckoutListView.Adapter = CAdapter;

            // If any extra is not Multiple, the list is handled as single-choice, and the first
            // extra in the list is marked selected so that one choice exists from the start.
            if (SCheckoutModel.LExtras.Where(l => !l.Multiple).Any())
            {
                SCheckoutModel.LExtras[0].Selected = true;
            }

            var AddedListView = FindViewById<ListView>(Resource.Id.addedListview);
            // The extras adapter gets the checkout adapter as well as the extras list.
            EAdapter = new ExtrasAdapter(this, SCheckoutModel.LExtras, CAdapter);
            AddedListView.Adapter = EAdapter;

            AddedListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(AddedListClickExtra);

            var nextBtn = FindViewById<Button>(Resource.Id.nextBtn);
            nextBtn.Text = Global.Next;
            nextBtn.Click += (sender, e) =>
            {
                // The adapter's items hold the current selection, so they are copied back before
                // serializing. SExtras becomes a JSON array of the selected Values, for example
                // [3,7].
                SCheckoutModel.LExtras = EAdapter.GetAllItems();

                SCheckoutModel.SExtras = JsonConvert.SerializeObject(SCheckoutModel.LExtras.Where(s => s.Selected).Select(s => s.Value).ToArray());

                // An FID of 0 falls back to the first selected frequency's Value. If no frequency
                // is selected, it gets the type's default.
                if (SCheckoutModel.FID == 0)
                {
                    SCheckoutModel.FID = SCheckoutModel.LFrequencies.Where(s => s.Selected).Select(s => s.Value).FirstOrDefault();
                }

                var intent = new Intent(this, typeof(CompleteBookingActivity));
                intent.PutExtra("SModel", JsonConvert.SerializeObject(ServiceModel));
                intent.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
                intent.PutExtra("SCModel", JsonConvert.SerializeObject(SCheckoutModel));

                // The custom enter and exit animations are passed to StartActivity as an options
                // bundle.
                var bundle = ActivityOptions.MakeCustomAnimation(this, Resource.Animation.BookingActivityTransition, Resource.Animation.BookingActivityDisappearTransition).ToBundle();
                this.StartActivity(intent, bundle);
            };
        }

        /// <summary>
        /// Each tap on an extra updates the selection, asks for a new price with the chosen extras,
        /// rewrites the single checkout row and refreshes both lists.
        /// </summary>
        private void AddedListClickExtra(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The row layout must have an ImageView as its second child, and that view's Tag must
            // hold the extra's Value as a long; the cast fails otherwise.
            var TaskID = (long)((ImageView)((ViewGroup)e.View).GetChildAt(1)).Tag;

            //Se tem itens selecionados e se o selecionado é diferente
            if (SCheckoutModel.LExtras.Where(l => !l.Multiple).Any())                                                             //Se o clicado não é o que está selecionado mudar para o novo
            {
                // In single-choice mode one extra must already be selected, or FirstOrDefault
                // returns null and reading Value throws; OnCreate sets up that first selection.
                // Tapping the extra that is already selected changes nothing. Tapping another one
                // turns it on and turns every other extra off, in both the adapter's items and
                // LExtras.
                if (SCheckoutModel.LExtras.Where(w => w.Selected).FirstOrDefault().Value != TaskID)
                {
                    ((ImageView)((ViewGroup)e.View).GetChildAt(1)).SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.ButtonTypeServicesOn));
                    EAdapter.GetAllItems().Where(s => s.Value == TaskID).FirstOrDefault().Selected = true;
                    SCheckoutModel.LExtras.Where(s => s.Value == TaskID).FirstOrDefault().Selected = true;
                    foreach (var item in EAdapter.GetAllItems().Where(s => s.Value != TaskID))
                    {
                        EAdapter.GetAllItems().Where(s => s.Value == item.Value).FirstOrDefault().Selected = false;
                        SCheckoutModel.LExtras.Where(s => s.Value == item.Value).FirstOrDefault().Selected = false;
                    }
                }
            }
            else
            {
                // In multi-choice mode the tapped extra is toggled in the adapter's items and its
                // icon is switched to match. LExtras picks up the change when it is copied from
                // the adapter afterwards.
                if (EAdapter.GetAllItems().Where(s => s.Value == TaskID).FirstOrDefault().Selected == true)
                {
                    ((ImageView)((ViewGroup)e.View).GetChildAt(1)).SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.ButtonTypeServicesOff));

                    EAdapter.GetAllItems().Where(s => s.Value == TaskID).FirstOrDefault().Selected = false;
                }
                else
                {
                    ((ImageView)((ViewGroup)e.View).GetChildAt(1)).SetImageDrawable(ContextCompat.GetDrawable(this, Resource.Drawable.ButtonTypeServicesOn));
                    EAdapter.GetAllItems().Where(s => s.Value == TaskID).FirstOrDefault().Selected = true;
                }
            }

            // The price is requested again with the selected extras. Here the request uses
            // DurationReference rather than the truncated duration, and SCheckoutModel.Email
            // rather than UserModel.Email.
            SCheckoutModel.LExtras = EAdapter.GetAllItems();

            SCheckoutModel.GetServicePriceUpdate(SCheckoutModel.QID, SCheckoutModel.ServicePriceReference, SCheckoutModel.SSTypeFrequencyID, SCheckoutModel.PromoCode,
                                                 SCheckoutModel.ApplyPromoCode, SCheckoutModel.DurationReference, SCheckoutModel.LExtras, this.SCheckoutModel.Email);


            // The existing row object is changed in place, so NotifyDataSetChanged is enough to
            // redraw it with the new figures.
            var checkoutModel = CAdapter[0];
            checkoutModel.SDuration = SCheckoutModel.Duration.ToString("#,#.##;(#,#.##)") + " " + Global.Hours;

            if (SCheckoutModel.TotalPrice == 0)
            {
                var SNoDiscountTotal = SCheckoutModel.ServicePrice * (1 + (Convert.ToDecimal(SCheckoutModel.TaxPercentage.Split('%')[0]) / 100));
                checkoutModel.STotal = SNoDiscountTotal.ToString("#,#.##;(#,#.##)") + SCheckoutModel.CurrencyCode;

                // This repeats the OnCreate formatting, except that the credits amount here uses
                // the grouped format instead of "0.##".
                checkoutModel.SDiscountPrice = Global.DiscountCredits + ": -" + SNoDiscountTotal.ToString("#,#.##;(#,#.##)") + SCheckoutModel.CurrencyCode;
            }
            else
            {
                checkoutModel.STotal = ((SCheckoutModel.TotalPrice == 0) ? "0" : SCheckoutModel.TotalPrice.ToString("0.##")) + SCheckoutModel.CurrencyCode;

                if (SCheckoutModel.CreditsValueAux != 0)
                {
                    checkoutModel.SDiscountPrice = Global.DiscountCredits + ": -" + SCheckoutModel.CreditsValueAux.ToString("#,#.##;(#,#.##)") + SCheckoutModel.CurrencyCode;
                }
                else
                {
                    checkoutModel.SDiscountPrice = Global.DiscountCredits + ": 0" + SCheckoutModel.CurrencyCode;
                }
            }

            if (!string.IsNullOrWhiteSpace(SCheckoutModel.SupplierExtraPrice.ToString("#,#.##;(#,#.##)")))
            {
                checkoutModel.SCExtraPrice = Global.SupplierExtraPrice + ": " + SCheckoutModel.SupplierExtraPrice.ToString("#,#.##;(#,#.##)") + SCheckoutModel.CurrencyCode;
            }
            else
            {
                checkoutModel.SCExtraPrice = Global.SupplierExtraPrice + ": 0" + SCheckoutModel.CurrencyCode;

            }

            if (SCheckoutModel.DiscountPrice == 0)
            {
                checkoutModel.SPromoCode = Global.PromotionalCode + ": - - - ";
            }
            else
            {
                checkoutModel.SPromoCode = Global.PromotionalCode + ": -" + (SCheckoutModel.DiscountPrice * (1 + (Convert.ToDecimal(SCheckoutModel.TaxPercentage.Split('%')[0]) / 100))).ToString("0.##");
            }
            checkoutModel.STaxes = Global.VATCheckout + "(" + SCheckoutModel.TaxPercentage + "): " + (!String.IsNullOrEmpty(SCheckoutModel.TaxesPrice.ToString()) ? SCheckoutModel.TaxesPrice.ToString("0.##") : "0") + SCheckoutModel.CurrencyCode;
            checkoutModel.PostWork = SCheckoutModel.PostWork;

            CAdapter.NotifyDataSetChanged();

            // In single-choice mode only the tapped row's icon was changed directly. Rebuilding
            // the extras adapter from LExtras redraws every row, so the icons of the rows that
            // were turned off are updated too.
            if (SCheckoutModel.LExtras.Where(l => !l.Multiple).Any())
            {
                var AddedListView = FindViewById<ListView>(Resource.Id.addedListview);
                SCheckoutModel.LExtras.Where(s => s.Value == TaskID).FirstOrDefault().Selected = true;
                EAdapter = new ExtrasAdapter(this, SCheckoutModel.LExtras, CAdapter);
                AddedListView.Adapter = EAdapter;
            }
        }

        /// <summary>
        /// The value is truncated toward zero: it is scaled by 10 to the power of digits, the
        /// fraction is dropped by the int cast, and the result is scaled back. For example, 2.756
        /// gives 275.6, then 275, then 2.75, and -1.239 gives -1.23. The scaled value must fit in
        /// an int, or the decimal-to-int conversion throws OverflowException.
        /// </summary>
        public decimal TruncateFunction(decimal number, int digits)
        {
            decimal stepper = (decimal)Math.Pow(10.0, digits);
            return (int)(stepper * number) / stepper;
        }

        /// <summary>
        /// LabelMain and LabelMinor are set once in OnCreate and copied into the two header
        /// TextViews.
        /// </summary>
        public string LabelMain { get; set; }

        public string LabelMinor { get; set; }
    }
}
