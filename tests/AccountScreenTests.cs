/*
 * Drives the account screens through the app's UI on Phone: creating an account, validating its
 * phone by SMS code, recovering a password, and signing in through FacebookAccount. Each test
 * starts from AppTest's constructor, which restarts BookingServer with a fresh log and resets
 * Phone. ValidatePhone is shared by the account-creation and new-sign-in flows. It reads the real
 * code from ServiceLog, so it only works after the send button has made the service log a code.
 * Two tests then check the stored result through LoginViewModel, outside the UI.
 */
using Android.StandIn;
using BelnoVel.ViewModels;
using Xunit;
using ZalraNor;

namespace BelnoVel.Tests
{
    /// <summary>
    /// Creating an account, validating its phone, recovering a password and the Facebook sign-in.
    /// </summary>
    public class AccountScreenTests : AppTest
    {
        /// <summary>
        /// Expects the phone validation screen to be open already. A made-up code goes in first so
        /// the wrong-code alert can be checked; that alert is dismissed before the real code is
        /// typed.
        /// </summary>
        private void ValidatePhone()
        {
            Assert.Equal("ValidatePhoneActivity", Screen);
            Phone.EnterText("ValidatePhoneCountryCode", "351");
            Phone.EnterText("ValidatePhoneNumber", "913333333");
            Phone.Click("ValidatePhoneSendButton");
            Phone.EnterText("ValidatePhoneCode", "000000");
            Phone.Click("ValidatePhoneConfirmButton");
            Assert.Equal(Global.WrongConfirmationCode, AlertMessage);
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);
            // SmsCode takes the last six-digit "confirmation code" match in the log, so the code
            // just sent wins over any earlier one.
            Phone.EnterText("ValidatePhoneCode", SmsCode());
            Phone.Click("ValidatePhoneConfirmButton");
            Assert.Equal("MainPageActivity", Screen);
        }

        [Fact]
        public void CreatedAccountValidatesItsPhoneAndLandsOnTheMainPage()
        {
            Phone.Launch();
            Phone.Click("MainbtnCreateAccount");
            Phone.EnterText("CreateAccountFirstName", "Rui");
            Phone.EnterText("CreateAccountLastName", "Lopes");
            Phone.EnterText("CreateAccountEmail", "rui.lopes@exemplo.pt");
            // The first submit leaves the password empty and is expected to alert FillAllFields.
            // The password is added only after that alert is dismissed.
            Phone.Click("CreateAccountButton");
            Assert.Equal(Global.FillAllFields, AlertMessage);
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);
            Phone.EnterText("CreateAccountPassword", "Rui12345");
            Phone.Click("CreateAccountButton");
            ValidatePhone();

            // A separate LoginViewModel authenticates against the service and blocks with Wait.
            // This confirms that the validated phone was stored on the account, not only shown on
            // screen.
            var Login = new LoginViewModel("rui.lopes@exemplo.pt", "Rui12345");
            Login.Authenticate().Wait();
            Assert.True(Login.PhoneValidated);
        }

        [Fact]
        public void CreatingAnAccountWithATakenEmailShowsTheServiceError()
        {
            Phone.Launch();
            Phone.Click("MainbtnCreateAccount");
            Phone.EnterText("CreateAccountFirstName", "Ana");
            Phone.EnterText("CreateAccountLastName", "Silva");
            Phone.EnterText("CreateAccountEmail", AnaEmail);
            Phone.EnterText("CreateAccountPassword", "Outra123");
            // AnaEmail is the address LogIn uses by default, so creating it again is expected to
            // fail. Only a non-empty alert and an unchanged screen are checked, not the wording.
            Phone.Click("CreateAccountButton");
            Assert.Equal("CreateAccountActivity", Screen);
            Assert.False(string.IsNullOrWhiteSpace(AlertMessage));
        }

        [Fact]
        public void RecoverPasswordAnswersForKnownAndUnknownEmails()
        {
            Phone.Launch();
            Phone.Click("MaintvRecoverPasswordHere");
            Phone.EnterText("RecoverPasswordEmail", AnaEmail);
            Phone.Click("RecoverPasswordButton");
            Assert.Equal(Global.RecoverPasswordSuccess, AlertMessage);
            // The service writes outgoing mail to ServiceLog, which AppTest hands it before each
            // start, so the log shows whether a mail went to the address.
            Assert.Contains("MAIL to " + AnaEmail, ServiceLog.ToString());
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);

            Phone.EnterText("RecoverPasswordEmail", "ninguem@exemplo.pt");
            Phone.Click("RecoverPasswordButton");
            // An unknown address is expected to give a non-empty alert other than the success
            // text.
            Assert.NotEqual(Global.RecoverPasswordSuccess, AlertMessage);
            Assert.False(string.IsNullOrWhiteSpace(AlertMessage));
        }

        [Fact]
        public void FacebookLoginOfAKnownAccountReachesTheMainPage()
        {
            // FacebookAccount is set before Launch. Its email is the default login account's, and
            // the main page is expected directly, with no phone validation.
            Phone.FacebookAccount = new FacebookAccount("10001", AnaEmail, "Ana", "Silva");
            Phone.Launch();
            Phone.Click("facebookLogin");
            Assert.Equal("MainPageActivity", Screen);
        }

        [Fact]
        public void FacebookLoginOfANewAccountCreatesItAndValidatesThePhone()
        {
            // A new id and email: the sign-in is expected to create the account and then show
            // phone validation, which ValidatePhone completes.
            Phone.FacebookAccount = new FacebookAccount("10002", "joana.reis@exemplo.pt", "Joana", "Reis");
            Phone.Launch();
            Phone.Click("facebookLogin");
            ValidatePhone();

            // Built with only the email; AuthenticateSocialNetwork must return no error and a
            // validated phone for the newly created account.
            var Login = new LoginViewModel("joana.reis@exemplo.pt");
            Login.AuthenticateSocialNetwork().Wait();
            Assert.True(string.IsNullOrWhiteSpace(Login.ErrorMessage));
            Assert.True(Login.PhoneValidated);
        }
    }
}
