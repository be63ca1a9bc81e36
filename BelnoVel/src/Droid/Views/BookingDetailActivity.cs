/*
 * Displays the details of one booking and lets the user act on it. OnCreate reads the booking id,
 * a redirect flag and a serialized user model from the launching intent, and loads the booking
 * through BookingsVM. It then fills every view: service type styling, the amount split into net
 * price and tax, address and date, payment lines chosen by payment type, lists of details and
 * extras, and a rating area. The call and cancel buttons are shown or hidden according to
 * ServiceStatusID. CustomParse supplies the numbers for the price math. Back press and the service
 * type button both leave through RedirectToMainPage, which opens the main page only when the
 * intent asked for it.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using System;
using System.Collections.Generic;
using ZalraNor;
using System.Globalization;
using BelnoVel.ViewModels;
using Android.Support.V4.Content;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Newtonsoft.Json;
using BelnoVel.Classes;
using BelnoVel.Droid.Adapters;

namespace BelnoVel.Droid.Views
{
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class BookingDetailActivity : AppCompatActivity
    {
        /// <summary>
        /// Value of the "BookID" intent extra, passed to the BookingsVM constructor to load the
        /// booking.
        /// </summary>
        private string EncBookingID { get; set; }
        /// <summary>
        /// Result of the most recent CancelBooking call; it is set only inside the cancel button
        /// handler.
        /// </summary>
        private bool BookingCancellationResult { get; set; }
        /// <summary>
        /// Built by getCorrectExtrasList and getCorrectServicesDetailsList; both stay null until
        /// OnCreate calls those builders.
        /// </summary>
        List<BookingDetailEMenuItemModel> ListExtras { get; set; }
        List<BookingDetailSDMenuItemModel> ListServiceDetails { get; set; }
        /// <summary>
        /// Deserialized from the "UModel" extra and forwarded unchanged to the main page on
        /// redirect.
        /// </summary>
        private UserViewModel UserModel { get; set; }
        /// <summary>
        /// Set once a nonzero supplier extra price is found; SupExtraAuxValue then holds the parsed
        /// extra, which is removed from the amount before tax is split out.
        /// </summary>
        bool SupExtraAux = false;
        double SupExtraAuxValue = 0;

        /// <summary>
        /// Replaced in OnCreate by the loaded booking; the click handlers read this field later, so
        /// they see that loaded instance.
        /// </summary>
        BookingsVM BVM2 = new BookingsVM();
        /// <summary>
        /// From the "RedirectBDetail" extra; decides whether leaving this screen restarts the main
        /// page.
        /// </summary>
        bool RedirectDetails;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.BookingDetails);
            BVM2 = new BookingsVM();
            EncBookingID = this.Intent.GetStringExtra("BookID");
            // GetBookingDetails returns the populated view model whose properties drive every view
            // below.
            BVM2 = new BookingsVM(EncBookingID).GetBookingDetails();
            RedirectDetails = JsonConvert.DeserializeObject<bool>(Intent.GetStringExtra("RedirectBDetail"));
            UserModel = JsonConvert.DeserializeObject<UserViewModel>(Intent.GetStringExtra("UModel"));

            // ServiceTypeDescription and ServiceSubTypeDescription are used as resource keys here,
            // so the labels come from the localized resources rather than from the raw booking
            // text.
            System.Resources.ResourceManager locRM = new System.Resources.ResourceManager(typeof(ZalraNor.Global));

            var btnServiceType = FindViewById<Button>(Resource.Id.btnServiceType);
            btnServiceType.Text = locRM.GetString(BVM2.ServiceTypeDescription);
            // The category id picks the button colour and the right-hand icon; any other id keeps
            // the layout's default look.
            switch (BVM2.ServiceCategoryID)
            {
                case "1":
                    btnServiceType.SetBackgroundResource(Resource.Color.cleaningservice);
                    btnServiceType.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ElriroIconWhite50), null, ContextCompat.GetDrawable(this, Resource.Drawable.CleaningService), null);
                    break;
                case "2":
                    btnServiceType.SetBackgroundResource(Resource.Color.babyservice);
                    btnServiceType.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ElriroIconWhite50), null, ContextCompat.GetDrawable(this, Resource.Drawable.BabySitting), null);
                    break;
                case "3":
                    btnServiceType.SetBackgroundResource(Resource.Color.elderlyservice);
                    btnServiceType.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ElriroIconWhite50), null, ContextCompat.GetDrawable(this, Resource.Drawable.SeniorCare), null);
                    break;
                case "4":
                    btnServiceType.SetBackgroundResource(Resource.Color.technicalservice);
                    btnServiceType.SetCompoundDrawablesWithIntrinsicBounds(ContextCompat.GetDrawable(this, Resource.Drawable.ElriroIconWhite50), null, ContextCompat.GetDrawable(this, Resource.Drawable.Technical_Service), null);
                    break;
            }

            // Tapping the service type leaves the screen in the same way as back press, with a
            // fade-out.
            btnServiceType.Click += (sender, e) =>
            {
                RedirectToMainPage();
                Finish();
                OverridePendingTransition(0, Resource.Animation.abc_fade_out);
            };

            TextView btnSubServiceType = FindViewById<TextView>(Resource.Id.btnSubServiceType);
            btnSubServiceType.Text = locRM.GetString(BVM2.ServiceSubTypeDescription);

            // The extras title and the supplier extra line start hidden and appear only when the
            // supplier extra parses to a nonzero value.
            TextView ExtraTitleView = FindViewById<TextView>(Resource.Id.ExtraTitleView);
            ExtraTitleView.Visibility = ViewStates.Gone;
            TextView SupExtraView = FindViewById<TextView>(Resource.Id.SupExtraView);
            SupExtraView.Visibility = ViewStates.Gone;

            if (CustomParse(BVM2.SupplierExtraPrice).Value != 0)
            {
                SupExtraAuxValue = CustomParse(BVM2.SupplierExtraPrice).Value;
                SupExtraView.Text = ZalraNor.Global.CompanyExtra + ": " + BVM2.SupplierExtraPrice;
                SupExtraView.Visibility = ViewStates.Visible;
                ExtraTitleView.Visibility = ViewStates.Visible;
                // SupExtraAux starts false and this block runs at most once, so the toggle always
                // leaves it true here.
                SupExtraAux = !SupExtraAux;
            }

            // Net service amount before the supplier extra. For example, Amount "61,50" parses to
            // 61.5 and a supplier extra of "5,00" parses to 5, giving 56.5.
            double Original = 0;
            if (SupExtraAux)
            {
                Original = CustomParse(BVM2.Amount).Value - SupExtraAuxValue;
            }
            else
            {
                Original = CustomParse(BVM2.Amount).Value;
            }
            var Rate = CustomParse(BVM2.Tax).Value;

            // Treats Original as tax-inclusive and extracts the tax part. For example, with
            // Original 123 and Rate 23 this gives 123 − 12300/123 = 23, so the price line shows
            // 100.00.
            double Taxes = (Original == 0) ? 0 : (Original - ((Original * 100) / (100 + Rate)));

            var DetailsAmount = FindViewById<TextView>(Resource.Id.DetailsAmount);
            // The amount line shows the raw Amount string, which still includes any supplier
            // extra.
            DetailsAmount.Text = BVM2.Amount;

            var DetailsPrice = FindViewById<TextView>(Resource.Id.DetailsPrice);
            DetailsPrice.Text = ZalraNor.Global.ServicePriceBookingDetail + " " + (Original == 0 ? "0" : string.Format("{0:0.00}", (Original - Taxes)));

            var DetailsTaxes = FindViewById<TextView>(Resource.Id.DetailsTaxes);
            DetailsTaxes.Text = ZalraNor.Global.TaxesBookingDetail + "(" + string.Format("{0:0.00}", (BVM2.Tax)) + "%): " + string.Format("{0:0.00}", (Taxes));

            var BookingAddress = FindViewById<TextView>(Resource.Id.BookingAddress);
            BookingAddress.Text = BVM2.BookingAddress;

            var BookingAddressExt = FindViewById<TextView>(Resource.Id.BookingAddressExt);
            BookingAddressExt.Text = BVM2.BookingAddressDetail;

            var BookingAddressZipCode = FindViewById<TextView>(Resource.Id.BookingAddressZipCode);
            BookingAddressZipCode.Text = BVM2.BookingAddressZipCode + " " + BVM2.AddressSecondLine;

            var BookingDate = FindViewById<TextView>(Resource.Id.BookingDate);
            // Every space becomes " @ ", and then a trailing AM/PM marker with its separator is
            // dropped. For example, "<date> 10:30 AM" becomes "<date> @ 10:30 @ AM" and finally
            // "<date> @ 10:30".
            BookingDate.Text = BVM2.BookingDate.Replace(" ", " @ ").Replace(" @ PM", "").Replace(" @ AM", "");

            var BookingHoursTxt = FindViewById<TextView>(Resource.Id.BookingHoursTxt);
            var BookingHours = FindViewById<RelativeLayout>(Resource.Id.BookingHours);
            BookingHoursTxt.Text = BVM2.Hours + " " + ZalraNor.Global.Hours;
            // The hours row is hidden only when AvailableHours is non-empty and parses to false.
            // An empty value keeps it visible, and text other than a boolean makes bool.Parse
            // throw.
            if (!string.IsNullOrEmpty(BVM2.AvailableHours) && !bool.Parse(BVM2.AvailableHours))
                BookingHours.Visibility = ViewStates.Gone;

            var BookingFrequency = FindViewById<TextView>(Resource.Id.BookingFrequency);
            BookingFrequency.Text = BVM2.FrequencyDescription;

            var PaymentData1 = FindViewById<TextView>(Resource.Id.PaymentData1);
            var PaymentData2 = FindViewById<TextView>(Resource.Id.PaymentData2);
            var PaymentData3 = FindViewById<TextView>(Resource.Id.PaymentData3);

            // The payment type decides which of the three lines are filled. Type 1 shows card
            // data, 2 shows entity and reference, 3 hides the first line, and 4 blanks all three.
            // Any other type hides the amount line and shows either the payment status in red
            // (status 12) or a no-payment message.
            switch (BVM2.PaymentTypeID)
            {
                case "1":
                    PaymentData1.Text = ZalraNor.Global.CreditCard + ": " + BVM2.CreditCardNumber;
                    PaymentData2.Text = ZalraNor.Global.Expiration + ": " + BVM2.ExpiritionDate;
                    PaymentData3.Text = ZalraNor.Global.Amount + ": " + BVM2.Amount + "€";
                    break;
                case "2":
                    PaymentData1.Text = ZalraNor.Global.Entity + ": " + BVM2.BankEntity;
                    PaymentData2.Text = ZalraNor.Global.Reference + ": " + BVM2.BankReference;
                    PaymentData3.Text = ZalraNor.Global.Amount + ": " + BVM2.Amount + "€";
                    break;
                case "3":
                    PaymentData1.Visibility = ViewStates.Gone;
                    PaymentData2.Text = ZalraNor.Global.Reference + ": " + BVM2.BankReference;
                    PaymentData3.Text = ZalraNor.Global.Amount + ": " + BVM2.Amount + "€";
                    break;
                case "4":
                    PaymentData1.Text = "";
                    PaymentData2.Text = "";
                    PaymentData3.Text = "";
                    break;
                default:
                    PaymentData1.Text = string.Empty;
                    if (BVM2.ServiceStatusID == "12")
                    {
                        PaymentData2.SetTextColor(Color.Red);
                        PaymentData2.Text = BVM2.PaymentStatus;
                    }
                    else{ PaymentData2.Text = ZalraNor.Global.NoPaymentData; }
                    PaymentData3.Visibility = ViewStates.Gone;
                    break;
            }

            var lvBookingDetails = FindViewById<ListView>(Resource.Id.DetailsListView);
            // Each list field must be built before its adapter is created, because the adapter
            // receives the field's current list.
            getCorrectServicesDetailsList(BVM2.Details);
            lvBookingDetails.Adapter = new BookingDetailSDAdapter(this, ListServiceDetails);
            // Sizes the list to the summed height of its rows so that all entries are laid out at
            // once.
            setListViewHeightBasedOnChildren(lvBookingDetails);

            var lvBookingExtras = FindViewById<ListView>(Resource.Id.ExtrasListView);
            getCorrectExtrasList(BVM2.Extras);
            lvBookingExtras.Adapter = new BookingDetailEAdapter(this, ListExtras);
            setListViewHeightBasedOnChildren(lvBookingExtras);

            var tvClientComment = FindViewById<TextView>(Resource.Id.BookingDetailComments);
            // Only an exactly empty string counts as having no comment; any other value is shown
            // with a leading dash.
            if (BVM2.ClientComment != string.Empty)
            {
                tvClientComment.Text = "- " + BVM2.ClientComment;
            }
            else {
                tvClientComment.Text = ZalraNor.Global.ClientNoComments;
            }

            var ClientCommentTitle = FindViewById<TextView>(Resource.Id.ClientCommentTitle);
            var ClientCommentView = FindViewById<TextView>(Resource.Id.ClientCommentView);
            var RatingBar = FindViewById<ImageView>(Resource.Id.StarsRB);
            var RatingNumber = FindViewById<TextView>(Resource.Id.RatingNumber);
            var RatingButton = FindViewById<Button>(Resource.Id.RatingButton);

            // There are three cases. At status 8 with no rating, the rate button opens
            // RatingActivity with the serialized booking. With no rating at any other status, the
            // whole rating and comment area is hidden. When a rating exists, it is shown and the
            // button is hidden.
            if (BVM2.ClientRating == string.Empty && BVM2.ServiceStatusID == "8")
            {
                ClientCommentView.Visibility = ViewStates.Gone;
                ClientCommentTitle.Visibility = ViewStates.Gone;
                RatingButton.Click += delegate
                {
                    Intent RateServiceIntent = new Intent(this, typeof(RatingActivity));
                    RateServiceIntent.PutExtra("BookingsVM", JsonConvert.SerializeObject(BVM2));
                    this.StartActivity(RateServiceIntent);
                };
            }
            else if (BVM2.ClientRating == string.Empty && BVM2.ServiceStatusID != "8")
            {
                RatingButton.Visibility = ViewStates.Gone;
                RatingNumber.Visibility = ViewStates.Gone;
                RatingBar.Visibility = ViewStates.Gone;
                ClientCommentView.Visibility = ViewStates.Gone;
                ClientCommentTitle.Visibility = ViewStates.Gone;
            }
            else if (BVM2.ClientRating != string.Empty)
            {
                // A whole-number rating loses its ",0" suffix, so "4,0" shows as "4" while "4,5"
                // stays unchanged.
                RatingNumber.Text = BVM2.ClientRating.Replace(",0", "") + "  " + ZalraNor.Global.Stars.ToUpper();
                RatingButton.Visibility = ViewStates.Gone;
            }

            Button btnCallSupplier = FindViewById<Button>(Resource.Id.btnCallSupplier);
            // Calling the supplier is offered only for statuses 2, 5, 6 and 7.
            if (BVM2.ServiceStatusID == "2" || BVM2.ServiceStatusID == "5" || BVM2.ServiceStatusID == "6" || BVM2.ServiceStatusID == "7")
            {
                btnCallSupplier.Text = ZalraNor.Global.CallSupplier;
                btnCallSupplier.Visibility = ViewStates.Visible;

                btnCallSupplier.Click += (d, e) =>
                {
                    // The email and booking id are encrypted before being sent. The confirmation
                    // alert follows immediately and does not depend on any result from the call.
                    BVM2.TwilioCall(Encription.Instance.StringEncrypt(BVM2.UserEmail), Encription.Instance.StringEncrypt(BVM2.BookingID));
                    ShowAlert(ZalraNor.Global.CallSupplier, ZalraNor.Global.CallSupplierWillBeStarted, ZalraNor.Global.Ok, null, null, null);
                };
            }
            else{ btnCallSupplier.Visibility = ViewStates.Gone; }

            Button btnCancelBooking = FindViewById<Button>(Resource.Id.btnCancelBooking);
            // Cancellation is offered for statuses 1, 5, 6, 11, 12 and 13. Status 4 shows a
            // disabled "canceled" label, and every other status hides the button.
            if (BVM2.ServiceStatusID == "1" || BVM2.ServiceStatusID == "5" || BVM2.ServiceStatusID == "6" || BVM2.ServiceStatusID == "11" || BVM2.ServiceStatusID == "12" || BVM2.ServiceStatusID == "13")
            {
                btnCancelBooking.Click += (sender, e) =>
                {
                    // On success the screen closes after a toast; on failure the screen stays open
                    // and the NotImplemented message is shown.
                    BookingCancellationResult = BVM2.CancelBooking(Encription.Instance.StringEncrypt(BVM2.BookingID));
                    if (BookingCancellationResult)
                    {
                        Toast.MakeText(this, ZalraNor.Global.SuccessCancelBooking, ToastLength.Long).Show();
                        Finish();
                        OverridePendingTransition(0, Resource.Animation.abc_fade_out);
                    }
                    else
                    {
                        Toast.MakeText(this, ZalraNor.Global.NotImplemented, ToastLength.Long).Show();
                    }
                };
            }
            else if (BVM2.ServiceStatusID == "4")
            {
                btnCancelBooking.Text = ZalraNor.Global.BookingCanceled.ToUpper();
                btnCancelBooking.Enabled = false;
            }
            else{ btnCancelBooking.Visibility = ViewStates.Gone; }
        }

        /// <summary>
        /// Optionally starts the main page, then closes this screen with a fade before the base
        /// handling runs.
        /// </summary>
        public override void OnBackPressed()
        {
            RedirectToMainPage();
            Finish();
            OverridePendingTransition(0, Resource.Animation.abc_fade_out);
            base.OnBackPressed();
        }

        /// <summary>
        /// Strips every comma and dot, parses the remaining digits and divides by 100, so the last
        /// two digits are read as cents. For example, "1.234,56" becomes 123456 and then 1234.56.
        /// Text that cannot be parsed yields 0, never null.
        /// </summary>
        public double? CustomParse(string incomingValue)
        {
            double parsed;
            if (!double.TryParse(incomingValue.Replace(",", "").Replace(".", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out parsed))
            {
                return 0;
            }
            return parsed / 100;
        }

        /// <summary>
        /// Does nothing when RedirectDetails is false, so the caller's Finish simply returns to the
        /// previous screen.
        /// </summary>
        public void RedirectToMainPage()
        {
            if (RedirectDetails)
            {
                var mainint = new Intent(this, typeof(MainPageActivity)); 
                // ClearTask together with NewTask starts the main page as the root of a fresh
                // task, so the existing activities are dropped from the back stack.
                mainint.AddFlags(ActivityFlags.ClearTask);
                mainint.AddFlags(ActivityFlags.NewTask);
                mainint.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
                // The flags sent to the main page tell it the user came from booking details
                // rather than from the account screen.
                mainint.PutExtra("RedirectBDetail", JsonConvert.SerializeObject(true));
                mainint.PutExtra("RedirectMAccount", JsonConvert.SerializeObject(false));
                StartActivity(mainint);
            }
        }

        /// <summary>
        /// Does nothing when the list has no adapter.
        /// </summary>
        public void setListViewHeightBasedOnChildren(ListView listView)
        {
            var listAdapter = listView.Adapter;
            if (listAdapter == null)
            {
                return;
            }
            int totalHeight = 0;
            for (int i = 0; i < listAdapter.Count; i++)
            {
                // Each row is inflated fresh, with no recycled view, and measured without
                // constraints to get its natural height.
                var listItem = listAdapter.GetView(i, null, listView);
                listItem.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                totalHeight += listItem.MeasuredHeight;
            }
            var layoutParams = listView.LayoutParameters;
            // Dividers appear only between rows, so there are Count − 1 of them. For example, 3
            // rows of 40 with a 2-pixel divider give 124.
            layoutParams.Height = totalHeight + (listView.DividerHeight * (listAdapter.Count - 1));
            listView.LayoutParameters = layoutParams;
            listView.RequestLayout();
        }

        /// <summary>
        /// An empty input produces a single "NoExtras" placeholder entry, so the extras list always
        /// has at least one row; otherwise only each description is copied.
        /// </summary>
        public void getCorrectExtrasList(List<ServiceDetailModel> Extras)
        {
            if (Extras.Count == 0)
            {
                ListExtras = new List<BookingDetailEMenuItemModel>();
                ListExtras.Add(new BookingDetailEMenuItemModel { Description = "NoExtras" });
            }
            else
            {
                ListExtras = new List<BookingDetailEMenuItemModel>();
                foreach (ServiceDetailModel n in Extras)
                {
                    var N = new BookingDetailEMenuItemModel();
                    N.Description = n.Description;
                    ListExtras.Add(N);
                }
            }
        }

        /// <summary>
        /// Same pattern as the extras builder, with a "NoDetails" placeholder, and each detail's
        /// Value becomes the row quantity.
        /// </summary>
        public void getCorrectServicesDetailsList(List<ServiceDetailModel> Details)
        {
            if (Details.Count == 0)
            {
                ListServiceDetails = new List<BookingDetailSDMenuItemModel>();
                ListServiceDetails.Add(new BookingDetailSDMenuItemModel { Description = "NoDetails", Quantity = "" });
            }
            else
            {
                ListServiceDetails = new List<BookingDetailSDMenuItemModel>();
                foreach (ServiceDetailModel n in Details)
                {
                    var N = new BookingDetailSDMenuItemModel();
                    N.Description = n.Description;
                    N.Quantity = n.Value;
                    ListServiceDetails.Add(N);
                }
            }
        }

        /// <summary>
        /// The negative button is added only when Button2 has visible text. Passing null listeners
        /// leaves the buttons with their default action of closing the dialog.
        /// </summary>
        public void ShowAlert(string Title, string Message, string Button1, string Button2, EventHandler<DialogClickEventArgs> PListener, EventHandler<DialogClickEventArgs> NListener)
        {
            Android.App.AlertDialog.Builder Builder = new Android.App.AlertDialog.Builder(this);
            Builder.SetTitle(Title);
            Builder.SetMessage(Message);
            Builder.SetPositiveButton(Button1, PListener);
            if (!string.IsNullOrWhiteSpace(Button2))
            {
                Builder.SetNegativeButton(Button2, NListener);
            }
            Builder.Create().Show();
        }
    }
}
