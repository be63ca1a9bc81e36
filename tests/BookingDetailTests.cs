/*
 * Opens a booking's detail screen directly with encrypted intent extras and checks its money lines
 * and its cancel, supplier-call and rating actions. It also checks where a tapped push
 * notification leads for each ServicePageType. The Server alias reaches BookingServer so a test
 * can stop the service midway and check what the app shows when no answer comes. Each test relies
 * on the state it expects bookings 1001 to 1003 to have in the restarted service.
 */
extern alias Server;
using System.Collections.Generic;
using Android.StandIn;
using BelnoVel.Droid.Views;
using BelnoVel.ViewModels;
using Xunit;
using ZalraNor;

namespace BelnoVel.Tests
{
    /// <summary>
    /// A booking's detail, its actions, its rating, and the push notifications that open them.
    /// </summary>
    public class BookingDetailTests : AppTest
    {
        /// <summary>
        /// Opens the detail screen the way another screen would. The booking id and the user's
        /// email go encrypted and RedirectBDetail is false; Open sends each non-string value,
        /// including false, as JSON text.
        /// </summary>
        private void OpenBooking(string BookingID)
        {
            Open<BookingDetailActivity>(("BookID", Encrypted(BookingID)), ("RedirectBDetail", false),
                ("UModel", new UserViewModel { Email = Encrypted(AnaEmail) }));
        }

        [Fact]
        public void ShowsThePriceTaxAndPaymentLinesOfTheBooking()
        {
            OpenBooking("1001");
            // The expected lines add up: 30.00 price + 6.90 tax + 5.00 extra = 41.90. Total and
            // extra are fixed comma text, while price and tax go through string.Format, which
            // follows the current culture.
            Assert.Equal("41,90", Text("DetailsAmount"));
            Assert.Equal(Global.ServicePriceBookingDetail + " " + string.Format("{0:0.00}", 30.0), Text("DetailsPrice"));
            Assert.EndsWith("%): " + string.Format("{0:0.00}", 6.9), Text("DetailsTaxes"));
            Assert.Equal(Global.CompanyExtra + ": 5,00", Text("SupExtraView"));
            Assert.StartsWith(Global.CreditCard + ": ", Text("PaymentData1"));
            Assert.Equal(Global.Amount + ": 41,90€", Text("PaymentData3"));
        }

        [Fact]
        public void CancelsACancellableBooking()
        {
            OpenBooking("1003");
            Phone.Click("btnCancelBooking");
            Assert.Equal(Global.SuccessCancelBooking, Phone.Toasts[Phone.Toasts.Count - 1].Text);
            // After a successful cancel the detail screen closes, so the current activity, which
            // may be none, is no longer BookingDetailActivity.
            Assert.NotEqual("BookingDetailActivity", Phone.CurrentActivity?.GetType().Name);

            OpenBooking("1003");
            // Reopening the cancelled booking is expected to show the upper-cased cancelled label
            // on a disabled button.
            Assert.Equal(Global.BookingCanceled.ToUpper(), Text("btnCancelBooking"));
            Assert.False(Phone.FindView("btnCancelBooking").Enabled);

            OpenBooking("1002");
            // With the service stopped, cancelling 1002 gets no answer. The NotImplemented toast
            // is expected and the screen stays.
            Server::BelnoVel.Server.BookingServer.Stop();
            Phone.Click("btnCancelBooking");
            Assert.Equal(Global.NotImplemented, Phone.Toasts[Phone.Toasts.Count - 1].Text);
            Assert.Equal("BookingDetailActivity", Screen);
        }

        [Fact]
        public void CallsTheSupplierOfABookingOnItsWay()
        {
            OpenBooking("1002");
            Phone.Click("btnCallSupplier");
            Assert.Equal(Global.CallSupplierWillBeStarted, AlertMessage);
            // The call is checked both on screen, through the alert, and at the service, through
            // the log line naming booking 1002.
            Assert.Contains("to the supplier of booking 1002", ServiceLog.ToString());
        }

        [Fact]
        public void RatesACompletedBooking()
        {
            OpenBooking("1001");
            Phone.Click("RatingButton");
            Assert.Equal("RatingActivity", Screen);
            // Submitting before any stars are picked is expected to alert FillAllFields.
            Phone.Click("RatingRateButton");
            Assert.Equal(Global.FillAllFields, AlertMessage);
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);
            Phone.Pick("RatingStars", 4);
            Phone.EnterText("RatingComment", "Muito bom");
            Phone.Click("RatingRateButton");
            Assert.Equal(Global.RatingSuccess, Phone.Toasts[Phone.Toasts.Count - 1].Text);
            Assert.Equal("BookingDetailActivity", Screen);

            // Reopening is expected to show a rating starting with the 4 picked and the rating
            // button gone.
            OpenBooking("1001");
            Assert.StartsWith("4", Text("RatingNumber"));
            Assert.Equal(Android.Views.ViewStates.Gone, Phone.FindView("RatingButton").Visibility);
        }

        /// <summary>
        /// ServicePageType chooses the target: 1 opens the booking's detail, 2 its rating screen,
        /// and 3 or the unlisted 9 end on the main page.
        /// </summary>
        [Theory]
        [InlineData("1", "1002", "BookingDetailActivity")]
        [InlineData("2", "1001", "RatingActivity")]
        [InlineData("3", "1001", "MainPageActivity")]
        [InlineData("9", "1001", "MainPageActivity")]
        public void APushMessageTappedOpensItsScreen(string ServicePageType, string BookingID, string Expected)
        {
            Phone.Launch();
            // Launch is expected to have registered the device for push before any message is
            // delivered.
            Assert.NotEmpty(Phone.PushRegistrations);
            Phone.DeliverPush(new Dictionary<string, string>
            {
                { "TargetPage", "Booking" }, { "ServicePageType", ServicePageType },
                { "Email", Encrypted(AnaEmail) }, { "BookingID", Encrypted(BookingID) }, { "message", "Reserva" }
            });
            // Delivery only posts a notification; the target screen opens when it is tapped.
            Assert.Equal(Global.NotificationTitle, Phone.Notifications[0].Title);
            Phone.TapNotification(0);
            Assert.Equal(Expected, Screen);
        }
    }
}
