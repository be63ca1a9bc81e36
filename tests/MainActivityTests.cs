/*
 * Exercises MainActivity's login form: the labels taken from Global, the empty-field and offline
 * checks, a good login, a wrong password, an account with no validated phone, and a login with the
 * booking service stopped. The Server alias gives access to BookingServer.Stop for that last case.
 */
extern alias Server;
using Android.StandIn;
using BelnoVel.Droid.Views;
using BelnoVel.ViewModels;
using Newtonsoft.Json;
using Xunit;
using ZalraNor;

namespace BelnoVel.Tests
{
    /// <summary>
    /// MainActivity's login form.
    /// </summary>
    public class MainActivityTests : AppTest
    {
        [Fact]
        public void OpensWithGlobalTextsAndChecksFieldsAndConnectionFirst()
        {
            Phone.Launch();
            Assert.Equal(Global.InsertCredentials, Text("textView1"));
            Assert.Equal(Global.BtnLogin, Text("MainbtnLogin"));
            Assert.Equal(Global.Email, Phone.FindView<Android.Widget.EditText>("input_email").Hint);
            // A click with both fields empty is expected to alert FillAllFields.
            Phone.Click("MainbtnLogin");
            Assert.Equal(Global.FillAllFields, AlertMessage);
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);

            // With Phone.Online false the connection check fails, so the internet alert shows and
            // MainActivity stays.
            Phone.Online = false;
            Phone.EnterText("input_email", AnaEmail);
            Phone.EnterText("input_password", AnaPassword);
            Phone.Click("MainbtnLogin");
            Assert.Equal(Global.PleaseCheckYourInternetConnection, AlertMessage);
            Assert.Equal("MainActivity", Screen);
        }

        [Fact]
        public void GoodLoginReachesMainPageWithTheUserModel()
        {
            LogIn();
            Assert.Equal("MainPageActivity", Screen);
            // The main page receives the user model as a JSON extra. Its email and the UEInfo
            // entry of the UserInfo preferences both hold the encrypted email.
            var UModel = JsonConvert.DeserializeObject<UserViewModel>(Phone.CurrentActivity.Intent.GetStringExtra("UModel"));
            Assert.Equal(Encrypted(AnaEmail), UModel.Email);
            Assert.Equal(Encrypted(AnaEmail), Phone.Preferences("UserInfo")["UEInfo"]);
        }

        [Fact]
        public void WrongPasswordShowsTheServiceErrorInAnAlert()
        {
            LogIn(AnaEmail, "wrong");
            Assert.Equal("MainActivity", Screen);
            // The service's error must be a non-empty alert that differs from the empty-field
            // alert.
            Assert.False(string.IsNullOrWhiteSpace(AlertMessage));
            Assert.NotEqual(Global.FillAllFields, AlertMessage);
        }

        [Fact]
        public void AccountWithoutValidatedPhoneGoesToValidatePhone()
        {
            // The account is created through AccountEditMobileVM, with no phone validation, so
            // logging in leads to ValidatePhoneActivity.
            var Account = new AccountEditMobileVM("Rui", "Lopes", "rui.lopes@exemplo.pt", "Rui12345");
            Account.CreateClientAccount();
            Assert.True(Account.Success);

            LogIn("rui.lopes@exemplo.pt", "Rui12345");
            Assert.Equal("ValidatePhoneActivity", Screen);
        }

        [Fact]
        public void LoginWithoutAnAnswerFromTheServiceShowsTheValidationError()
        {
            // With the service stopped before login, LoginValidationError is expected rather than
            // a message from the service.
            Server::BelnoVel.Server.BookingServer.Stop();
            LogIn();
            Assert.Equal(Global.LoginValidationError, AlertMessage);
            Assert.Equal("MainActivity", Screen);
        }
    }
}
