/*
 * Records a request to be told when the category passed in reaches the zip code the user types. On
 * success it shows a toast and closes; otherwise it shows a generic alert and stays open.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using ZalraNor;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Views
{
    /// <summary>
    /// Asks to be told when a category that is not offered yet reaches a zip code.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class ServiceUnavailableActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ServiceUnavailableLayout);
            // -1 is used when the intent carries no category.
            int ServiceCategory = Intent.GetIntExtra("ServiceCategory", -1);
            // SEmail is the encrypted email the main page holds.
            string SEmail = Intent.GetStringExtra("SEmail");

            FindViewById<TextView>(Resource.Id.txtServiceUnavailableTitle).Text = Global.NotifyMeWhenAvailable;
            var ZipCode = FindViewById<EditText>(Resource.Id.txtServiceUnavailableZipCode);
            ZipCode.Hint = Global.ZipCode;
            var BtnSend = FindViewById<Button>(Resource.Id.btnServiceUnavailableSend);
            BtnSend.Text = Global.Send;
            BtnSend.Click += async (sender, e) =>
            {
                // Only a blank zip code is rejected; its format is not checked here.
                if (string.IsNullOrWhiteSpace(ZipCode.Text))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }
                // A new model is built on each press, with the email passed on in the encrypted
                // form it arrived in.
                var Model = new ServiceUnavailableViewModel { Email = SEmail, ZipCode = ZipCode.Text, ServiceCategoryID = ServiceCategory };
                if (await Model.NotifyWhenAvailable())
                {
                    Toast.MakeText(this, Global.WeWillNotifyYou, ToastLength.Long).Show();
                    Finish();
                }
                else
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.SomethingWentWrong, Global.Ok);
                }
            };
        }
    }
}
