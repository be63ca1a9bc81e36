/*
 * Builds the booking's date and start-time choices, then on Next creates a quote for the user and
 * prices it before opening the extras screen. Dates are the fourteen days from the service's
 * DateBook, and start times come from the service's LTime list. Both spinners are read by
 * position, which indexes those same lists. The service model, the user model and a checkout model
 * copied from the service are passed on as JSON extras.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Picks the day, from the first bookable date on, and the start time; then makes the quote
    /// and prices it before the extras.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class ServiceTimeActivity : Activity
    {
        /// <summary>
        /// How many days from the first bookable date are offered.
        /// </summary>
        const int BookableDays = 14;

        UserViewModel UserModel = new UserViewModel();
        ServiceViewModel ServiceModel = new ServiceViewModel();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ServiceTimeLayout);
            ServiceModel = JsonConvert.DeserializeObject<ServiceViewModel>(Intent.GetStringExtra("SModel"));
            UserModel = JsonConvert.DeserializeObject<UserViewModel>(Intent.GetStringExtra("UModel"));

            FindViewById<TextView>(Resource.Id.txtServiceTimeDate).Text = Global.ServiceDate;
            FindViewById<TextView>(Resource.Id.txtServiceTimeStart).Text = Global.ServiceStartTime;
            // DateBook's time is dropped, so with DateBook on a Monday afternoon the list runs
            // from that Monday at midnight to the Sunday of the following week, 14 entries.
            List<DateTime> LDates = Enumerable.Range(0, BookableDays).Select(d => ServiceModel.DateBook.Date.AddDays(d)).ToList();
            var SpDate = FindViewById<Spinner>(Resource.Id.spServiceTimeDate);
            // Labels are the abbreviated day name and the short date in the current culture, in
            // the same order as LDates.
            SpDate.Adapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerTextView, LDates.Select(d => d.ToString("ddd") + " " + d.ToShortDateString()).ToArray());
            var SpTime = FindViewById<Spinner>(Resource.Id.spServiceTimeStart);
            SpTime.Adapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerTextView, ServiceModel.LTime.Select(t => t.Description).ToArray());

            var BtnNext = FindViewById<Button>(Resource.Id.btnServiceTimeNext);
            BtnNext.Text = Global.Next;
            BtnNext.Click += (sender, e) =>
            {
                // With no start times the time spinner has no item to select, so the click stops
                // here before indexing LTime.
                if (ServiceModel.LTime.Count == 0)
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }
                ServiceModel.DateBook = LDates[SpDate.SelectedItemPosition];
                // The time option's Description is parsed as the start time, so "09:30" becomes 9
                // hours 30 minutes.
                ServiceModel.StartTimeBook = TimeSpan.Parse(ServiceModel.LTime[SpTime.SelectedItemPosition].Description);
                ServiceModel.CreateQuote(UserModel.Email);
                // CreateQuote reports failure through ErrorMessage; any non-blank message stops
                // the flow before pricing.
                if (!string.IsNullOrWhiteSpace(ServiceModel.ErrorMessage))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, ServiceModel.ErrorMessage, Global.Ok);
                    return;
                }
                // The checkout model starts as a copy of the service model.
                var SCheckoutModel = JsonConvert.DeserializeObject<BookingCheckoutViewModel>(JsonConvert.SerializeObject(ServiceModel));
                // Pricing uses the quote id read from the service model after CreateQuote.
                SCheckoutModel.GetServicePrice(UserModel.Email, ServiceModel.QID);
                var intent = new Intent(this, typeof(ServiceExtrasActivity));
                intent.PutExtra("SModel", JsonConvert.SerializeObject(ServiceModel));
                intent.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
                intent.PutExtra("SCModel", JsonConvert.SerializeObject(SCheckoutModel));
                StartActivity(intent);
            };
        }
    }
}
