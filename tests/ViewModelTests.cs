/*
 * Runs account, app version and feedback calls through their view models against AppTest's setup,
 * and blocks on each task with Wait before asserting. The account test writes through one instance
 * and reads back through a fresh one, so each update has to finish before the reads.
 */
using BelnoVel.ViewModels;
using Xunit;

namespace BelnoVel.Tests
{
    /// <summary>
    /// The service calls that no screen makes, through their view models.
    /// </summary>
    public class ViewModelTests : AppTest
    {
        [Fact]
        public void AccountProfileReadsAndUpdates()
        {
            var Profile = new AccountEditMobileVM();
            Profile.BindPageContent(Encrypted(AnaEmail)).Wait();
            Assert.Equal("Ana", Profile.FirstName);
            Assert.Equal(AnaEmail, Profile.Email);

            // Each update goes through its own instance built from the plain email, with the new
            // name passed encrypted. The read that follows shows both changes were stored.
            new AccountEditMobileVM(AnaEmail) { FirstName = Encrypted("Ana Maria") }.ManageAccountUserUpdate().Wait();
            new AccountEditMobileVM(AnaEmail) { AllowedNotifications = false }.ManageAccountUserUpdateAlowedNotifications().Wait();
            var User = new AccountEditMobileVM();
            User.BindPageContentUser(Encrypted(AnaEmail));
            Assert.Equal("Ana Maria", User.FirstName);
            Assert.False(User.AllowedNotifications);
            Assert.Equal("ANASILVA10", User.ReferralCode);

            var Photo = new AccountEditMobileVM(Encrypted(AnaEmail), "foto.png", true);
            Photo.ManageAccountUpdateProfilePhoto().Wait();
            Assert.Equal("foto.png", Photo.ProfilePicture);

            var Credits = new AccountEditMobileVM();
            Credits.BindUserCredits(Encrypted(AnaEmail));
            // Credits come back as text that uses a comma as the decimal separator.
            Assert.Equal("15,00", Credits.Credits);
            Assert.True(Credits.ValidateNif("123456789"));
            Assert.False(Credits.ValidateNif("123456780"));
        }

        [Fact]
        public void AppVersionTellsWhetherAnUpdateIsAvailable()
        {
            // 0.9 expects an update and 1.0 expects none, so the check compares against a version
            // newer than 0.9 and no newer than 1.0.
            var Old = new AppVersionVM("0", "0.9", true, true);
            Old.CheckAppVersion().Wait();
            Assert.True(Old.UpdateAvailable);
            var Current = new AppVersionVM("1", "1.0", true, true);
            Current.CheckAppVersion().Wait();
            Assert.False(Current.UpdateAvailable);
        }

        [Fact]
        public void FeedbackAndSOSAreSent()
        {
            var Feedback = new FeedbackVM { UserEmail = Encrypted(AnaEmail), Text = "Excelente", PhoneModel = "X", OSVersion = "7", Factory = "Y" };
            Assert.True(Feedback.SetFeedback());
            Assert.True(Feedback.SetScheduleSOS());
            // Feedback with no text or device fields returns false.
            Assert.False(new FeedbackVM { UserEmail = Encrypted(AnaEmail) }.SetFeedback());
        }
    }
}
