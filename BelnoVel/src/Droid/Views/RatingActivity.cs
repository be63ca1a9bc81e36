/*
 * Lets the user rate a finished booking with a 0 to 5 star picker and an optional comment, both
 * sent through the booking's view model when the rate button is pressed. The booking arrives as
 * JSON in the "BookingsVM" extra, and a flag says whether the screen was opened from a
 * notification. A successful rating finishes the screen, and when the flag is set it also restarts
 * the main page in a fresh task with the user passed through. A failure, whether thrown or
 * returned, ends in an alert and the screen stays open.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Views
{
    /// <summary>
    /// Screen that rates a finished booking with stars and a comment, then goes back where it
    /// came from: the booking detail, or the main page's bookings when opened from a
    /// notification.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class RatingActivity : Activity
    {
        BookingsVM BVM2 = new BookingsVM();
        /// <summary>
        /// False unless the extra is present and true, so a missing extra behaves like opening from
        /// the booking detail.
        /// </summary>
        bool NotificationRatingPage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RatingLayout);
            // The booking arrives decrypted, as GetBookingDetails leaves it.
            BVM2 = JsonConvert.DeserializeObject<BookingsVM>(Intent.GetStringExtra("BookingsVM"));
            NotificationRatingPage = Intent.GetBooleanExtra("NotificationRatingPage", false);

            FindViewById<TextView>(Resource.Id.RatingTitle).Text = Global.RateServiceTitle;
            FindViewById<TextView>(Resource.Id.RatingStarsLabel).Text = Global.Stars.ToUpper();
            var StarsPicker = FindViewById<NumberPicker>(Resource.Id.RatingStars);
            // 0 means no stars chosen yet.
            StarsPicker.MinValue = 0;
            StarsPicker.MaxValue = 5;
            StarsPicker.Value = 0;
            var InputComment = FindViewById<EditText>(Resource.Id.RatingComment);
            InputComment.Hint = Global.RatingComment;
            var btnRate = FindViewById<Button>(Resource.Id.RatingRateButton);
            btnRate.Text = Global.BtnRate;

            btnRate.Click += (object sender, EventArgs e) =>
            {
                if (!MobileUtils.CheckInternetConnection(this, ConnectivityService))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.PleaseCheckYourInternetConnection, Global.Ok);
                    return;
                }
                // The picker's 0 stands for no choice, so only 1 to 5 reach RateService.
                if (StarsPicker.Value == 0)
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }

                var mDialog = MobileUtils.ShowLoading(this);

                bool Rated = false;
                try
                {
                    // Rated stays false if RateService throws, so an exception and a refused
                    // rating both lead to the failure alert below.
                    Rated = BVM2.RateService(StarsPicker.Value, InputComment.Text);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                mDialog.Dismiss();

                if (Rated)
                {
                    Toast.MakeText(this, Global.RatingSuccess, ToastLength.Long).Show();
                    // Finish only marks the screen for removal; the code after it still runs and
                    // can start the main page.
                    Finish();
                    if (NotificationRatingPage)
                    {
                        var mainint = new Intent(this, typeof(MainPageActivity));
                        // ClearTask with NewTask empties the task before the main page starts, so
                        // back returns neither to the rating nor to the screens left under it.
                        mainint.AddFlags(ActivityFlags.ClearTask);
                        mainint.AddFlags(ActivityFlags.NewTask);
                        mainint.PutExtra("UModel", Intent.GetStringExtra("UModel"));
                        // The redirect flags travel as JSON text ("true" / "false") rather than as
                        // boolean extras.
                        mainint.PutExtra("RedirectBDetail", JsonConvert.SerializeObject(true));
                        mainint.PutExtra("RedirectMAccount", JsonConvert.SerializeObject(false));
                        StartActivity(mainint);
                    }
                }
                else
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.RatingFailure, Global.Ok);
                }
            };
        }
    }
}
