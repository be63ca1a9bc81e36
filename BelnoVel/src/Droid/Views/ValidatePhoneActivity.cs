/*
 * Confirms the user's phone number in two steps before finishing sign-in. The send button posts
 * the country code and number with the encrypted email. When the service answers 1, it reveals the
 * code field and confirm button, and the confirm button checks the typed code with the same view
 * model. On a valid code the encrypted credentials are saved, the main page opens with the login's
 * user model and this screen closes. Connectivity problems, blank fields, failures and exceptions
 * each end in an alert, with the loading dialog dismissed first.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Views
{
    /// <summary>
    /// Screen that sends a confirmation code by SMS to the typed phone number, checks the code
    /// the user types back and then saves the credentials and opens the main page.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class ValidatePhoneActivity : Activity
    {
        /// <summary>
        /// Deserialized from the "LModel" extra in OnCreate; its Email, Password and UserVM are
        /// used after validation.
        /// </summary>
        LoginViewModel LModel = new LoginViewModel();
        /// <summary>
        /// Built by the send button and reused by the confirm button, so the code is checked
        /// against the email and number of the last send.
        /// </summary>
        ValidatePhoneViewModel PhoneModel = new ValidatePhoneViewModel();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ValidatePhoneLayout);
            // Email and Password arrive encrypted, as LoginViewModel leaves them.
            LModel = JsonConvert.DeserializeObject<LoginViewModel>(Intent.GetStringExtra("LModel"));

            FindViewById<TextView>(Resource.Id.ValidatePhoneTitle).Text = Global.ValidatePhoneTitle;
            var InputCountryCode = FindViewById<EditText>(Resource.Id.ValidatePhoneCountryCode);
            InputCountryCode.Hint = Global.CountryCode;
            var InputPhoneNumber = FindViewById<EditText>(Resource.Id.ValidatePhoneNumber);
            InputPhoneNumber.Hint = Global.PhoneNumber;
            var btnSend = FindViewById<Button>(Resource.Id.ValidatePhoneSendButton);
            btnSend.Text = Global.BtnSendSMS;
            var InputCode = FindViewById<EditText>(Resource.Id.ValidatePhoneCode);
            InputCode.Hint = Global.ConfirmationCode;
            var btnConfirm = FindViewById<Button>(Resource.Id.ValidatePhoneConfirmButton);
            btnConfirm.Text = Global.BtnConfirm;

            // The code and its button are shown once an SMS has been sent.
            InputCode.Visibility = ViewStates.Gone;
            btnConfirm.Visibility = ViewStates.Gone;

            btnSend.Click += async (object sender, EventArgs e) =>
            {
                if (!MobileUtils.CheckInternetConnection(this, ConnectivityService))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.PleaseCheckYourInternetConnection, Global.Ok);
                    return;
                }
                // Both parts of the number are required; neither is checked for format here.
                if (string.IsNullOrWhiteSpace(InputCountryCode.Text) || string.IsNullOrWhiteSpace(InputPhoneNumber.Text))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }

                var mDialog = MobileUtils.ShowLoading(this);

                try
                {
                    // A new model on each send means a second send with another number replaces
                    // the first, and a later confirmation applies to the new one.
                    PhoneModel = new ValidatePhoneViewModel { Email = LModel.Email, CountryCode = InputCountryCode.Text, PhoneNumber = InputPhoneNumber.Text };
                    int Sent = await PhoneModel.SendSMSToValidatePhoneNumber();
                    mDialog.Dismiss();
                    // Any result other than 1 counts as not sent; fields already shown by an
                    // earlier send stay visible.
                    if (Sent == 1)
                    {
                        InputCode.Visibility = ViewStates.Visible;
                        btnConfirm.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        MobileUtils.ShowAlert(this, Global.Alert, Global.SMSNotSent, Global.Ok);
                    }
                }
                catch (Exception ex)
                {
                    mDialog.Dismiss();
                    MobileUtils.ShowAlert(this, Global.Alert, Global.SomethingWentWrong, Global.Ok);
                    Console.WriteLine(ex);
                }
            };

            btnConfirm.Click += async (object sender, EventArgs e) =>
            {
                if (!MobileUtils.CheckInternetConnection(this, ConnectivityService))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.PleaseCheckYourInternetConnection, Global.Ok);
                    return;
                }
                if (string.IsNullOrWhiteSpace(InputCode.Text))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }

                var mDialog = MobileUtils.ShowLoading(this);

                try
                {
                    // The code is set on the model that sent the SMS, keeping its email, country
                    // code and number.
                    PhoneModel.ConfirmationCode = InputCode.Text;
                    bool Validated = await PhoneModel.ValidateConfirmationCode();
                    mDialog.Dismiss();
                    if (Validated)
                    {
                        // Credentials are saved only after a valid code, in the encrypted form
                        // they arrived in.
                        MobileUtils.SaveCredentials(LModel.Email, LModel.Password);
                        var intent = new Intent(this, typeof(MainPageActivity));
                        intent.PutExtra("UModel", JsonConvert.SerializeObject(LModel.UserVM));
                        // Both redirect flags are sent false, as JSON text.
                        intent.PutExtra("RedirectBDetail", JsonConvert.SerializeObject(false));
                        intent.PutExtra("RedirectMAccount", JsonConvert.SerializeObject(false));
                        // Finish runs before StartActivity but does not stop the handler; it
                        // removes this screen, so back from the main page does not return to it.
                        Finish();
                        StartActivity(intent);
                    }
                    else
                    {
                        MobileUtils.ShowAlert(this, Global.Alert, Global.WrongConfirmationCode, Global.Ok);
                    }
                }
                catch (Exception ex)
                {
                    mDialog.Dismiss();
                    MobileUtils.ShowAlert(this, Global.Alert, Global.SomethingWentWrong, Global.Ok);
                    Console.WriteLine(ex);
                }
            };
        }
    }
}
