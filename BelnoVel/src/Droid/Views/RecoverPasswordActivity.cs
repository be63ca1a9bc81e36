/*
 * Sends a password-recovery request for the typed email as a customer account and reports the
 * result in an alert. Each press checks connectivity and a non-blank email, builds a fresh view
 * model and awaits RecoverPassword. It then shows either the success text or the model's own error
 * message.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using ZalraNor;
using BelnoVel.ViewModels;
using static BelnoVel.Classes.EmunsWhiteList;

namespace BelnoVel.Droid.Views
{
    /// <summary>
    /// Screen that asks the service to send a customer's password-recovery mail and shows the
    /// outcome in an alert.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class RecoverPasswordActivity : Activity
    {
        /// <summary>
        /// Replaced on every press, so Recovered and ErrorMessage belong to the latest request.
        /// </summary>
        RecoverPasswordViewModel RecoverModel = new RecoverPasswordViewModel();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.RecoverPasswordLayout);

            FindViewById<TextView>(Resource.Id.RecoverPasswordTitle).Text = Global.ForgotPassword;
            var InputEmail = FindViewById<EditText>(Resource.Id.RecoverPasswordEmail);
            InputEmail.Hint = Global.Email;
            var btnRecover = FindViewById<Button>(Resource.Id.RecoverPasswordButton);
            btnRecover.Text = Global.BtnRecoverPassword;

            btnRecover.Click += async (object sender, EventArgs e) =>
            {
                if (!MobileUtils.CheckInternetConnection(this, ConnectivityService))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.PleaseCheckYourInternetConnection, Global.Ok);
                    return;
                }
                // Only blank or whitespace input is rejected; the text is not otherwise checked
                // before sending.
                if (string.IsNullOrWhiteSpace(InputEmail.Text))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }

                var mDialog = MobileUtils.ShowLoading(this);

                try
                {
                    // The user type travels as its number ("2"), encrypted by the constructor.
                    RecoverModel = new RecoverPasswordViewModel(InputEmail.Text, ((int)EntityUserType.CustomerCli).ToString());
                    await RecoverModel.RecoverPassword();
                    // The loading dialog is dismissed before either alert, here and in the catch
                    // below, so it does not stay over the result.
                    mDialog.Dismiss();
                    // A completed request with Recovered false shows the model's ErrorMessage
                    // rather than a fixed text; only a thrown exception falls back to
                    // SomethingWentWrong.
                    MobileUtils.ShowAlert(this, Global.Alert, RecoverModel.Recovered ? Global.RecoverPasswordSuccess : RecoverModel.ErrorMessage, Global.Ok);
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
