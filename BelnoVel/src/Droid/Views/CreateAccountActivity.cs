/*
 * Checks the sign-up form, creates the customer account through AccountEditMobileVM, then
 * registers this device for it by filling a LoginViewModel with the account's encrypted email and
 * password and awaiting UpdateUsersIsDevices. Only when the device registration succeeds does it
 * bind the user model and open ValidatePhoneActivity with the login model as JSON. Every other
 * outcome shows an alert and leaves the form on screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.ViewModels;
using static BelnoVel.Classes.EmunsWhiteList;

namespace BelnoVel.Droid.Views
{
    /// <summary>
    /// Screen that creates a customer account from names, email and password, registers the
    /// device for it as MainActivity does after a social sign-up and moves on to validating the
    /// phone number.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class CreateAccountActivity : Activity
    {
        /// <summary>
        /// Replaced by a new instance on each tap, so nothing from a failed attempt carries over.
        /// </summary>
        AccountEditMobileVM AccountModel = new AccountEditMobileVM();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CreateAccountLayout);

            FindViewById<TextView>(Resource.Id.CreateAccountTitle).Text = Global.BtnCreateAccount;
            var InputFName = FindViewById<EditText>(Resource.Id.CreateAccountFirstName);
            InputFName.Hint = Global.FirstName;
            var InputLName = FindViewById<EditText>(Resource.Id.CreateAccountLastName);
            InputLName.Hint = Global.LastName;
            var InputEmail = FindViewById<EditText>(Resource.Id.CreateAccountEmail);
            InputEmail.Hint = Global.Email;
            var InputPassword = FindViewById<EditText>(Resource.Id.CreateAccountPassword);
            InputPassword.Hint = Global.Password;
            var btnCreate = FindViewById<Button>(Resource.Id.CreateAccountButton);
            btnCreate.Text = Global.BtnCreateAccount;

            // The handler is async only for the device update; the account call before it runs
            // directly on the UI thread.
            btnCreate.Click += async (object sender, EventArgs e) =>
            {
                // Connectivity is checked first, so an offline tap shows its alert before the
                // fields are looked at.
                if (!MobileUtils.CheckInternetConnection(this, ConnectivityService))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.PleaseCheckYourInternetConnection, Global.Ok);
                    return;
                }
                // All four fields are required, and text made only of whitespace counts as empty.
                if (string.IsNullOrWhiteSpace(InputFName.Text) || string.IsNullOrWhiteSpace(InputLName.Text) ||
                    string.IsNullOrWhiteSpace(InputEmail.Text) || string.IsNullOrWhiteSpace(InputPassword.Text))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }

                // In the try below, each path dismisses this dialog before it alerts or navigates.
                var mDialog = MobileUtils.ShowLoading(this);

                try
                {
                    AccountModel = new AccountEditMobileVM(InputFName.Text, InputLName.Text, InputEmail.Text, InputPassword.Text);
                    AccountModel.CreateClientAccount();
                    // Success false means the service refused the account, and its ErrorMessage is
                    // shown as it comes.
                    if (AccountModel.Success)
                    {
                        // Email and NewPassword are still encrypted by the constructor, which is
                        // the form LoginViewModel keeps them in.
                        var LoginModel = new LoginViewModel();
                        LoginModel.Email = AccountModel.Email;
                        LoginModel.Password = AccountModel.NewPassword;
                        LoginModel.EntityUserType = EntityUserType.CustomerCli;

                        await LoginModel.UpdateUsersIsDevices();

                        mDialog.Dismiss();

                        // The account was already created at this point; on failure the user is
                        // told the device could not be registered and stays on this screen.
                        if (LoginModel.UserVM.SuccessfulUpdateUserDeviceRegistrationId)
                        {
                            // Runs before serializing, so whatever it binds travels in the LModel
                            // extra.
                            LoginModel.BindUserModel();
                            var intent = new Intent(this, typeof(ValidatePhoneActivity));
                            intent.PutExtra("LModel", JsonConvert.SerializeObject(LoginModel));
                            StartActivity(intent);
                        }
                        else
                        {
                            MobileUtils.ShowAlert(this, Global.Alert, Global.AnErrorOccursWhenTryingToRegisterYourDevice, Global.Ok);
                        }
                    }
                    else
                    {
                        mDialog.Dismiss();
                        MobileUtils.ShowAlert(this, Global.Alert, AccountModel.ErrorMessage, Global.Ok);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the account call or the device update ends here with a
                    // generic alert, and its details go only to the console.
                    mDialog.Dismiss();
                    MobileUtils.ShowAlert(this, Global.Alert, Global.SomethingWentWrong, Global.Ok);
                    Console.WriteLine(ex);
                }
            };
        }
    }
}
