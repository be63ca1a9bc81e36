/*
 * Offers the service's HoursToBook options in a number picker and preselects the first one that
 * covers the recommended hours. On Next it stores the chosen hours as the service's Duration and
 * passes both models to the time screen as JSON extras.
 */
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
    /// Picks how many hours to book from the service's options, starting at the recommended hours.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class ServiceDurationActivity : Activity
    {
        UserViewModel UserModel = new UserViewModel();
        ServiceViewModel ServiceModel = new ServiceViewModel();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ServiceDurationLayout);
            ServiceModel = JsonConvert.DeserializeObject<ServiceViewModel>(Intent.GetStringExtra("SModel"));
            UserModel = JsonConvert.DeserializeObject<UserViewModel>(Intent.GetStringExtra("UModel"));

            FindViewById<TextView>(Resource.Id.txtServiceDurationTitle).Text = Global.ServiceDuration;
            var Picker = FindViewById<NumberPicker>(Resource.Id.npServiceDuration);
            // Picker values are indexes into HoursToBook; the Description of each option is what
            // the user sees.
            Picker.MinValue = 0;
            Picker.MaxValue = ServiceModel.HoursToBook.Count - 1;
            Picker.SetDisplayedValues(ServiceModel.HoursToBook.Select(h => h.Description).ToArray());
            // The first option that covers the recommended hours, or the last one.
            int Recommended = ServiceModel.HoursToBook.FindIndex(h => h.Value >= ServiceModel.RecommendedHours);
            // For example, option values 2, 3 and 4 with 3.5 recommended give index 2, the 4-hour
            // option. With 5 recommended no option covers it, so FindIndex returns -1 and the last
            // option, index 2, is chosen.
            Picker.Value = Recommended < 0 ? Picker.MaxValue : Recommended;

            var BtnNext = FindViewById<Button>(Resource.Id.btnServiceDurationNext);
            BtnNext.Text = Global.Next;
            BtnNext.Click += (sender, e) =>
            {
                // The picker index is mapped back to the option's Value, not its Description.
                ServiceModel.Duration = ServiceModel.HoursToBook[Picker.Value].Value;
                var intent = new Intent(this, typeof(ServiceTimeActivity));
                intent.PutExtra("SModel", JsonConvert.SerializeObject(ServiceModel));
                intent.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
                StartActivity(intent);
            };
        }
    }
}
