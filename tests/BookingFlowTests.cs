/*
 * Walks the booking flow through the app's screens and view models. It starts on the main page
 * with a category, a zip code and a service, goes through details, duration, time, extras and
 * checkout, and ends back on the main page with the new booking listed. ServiceModel and Quote
 * build the models the earlier screens would hand on, so a test can open a later screen directly
 * with Open. Other tests cover deleting account items, referrals, recycled list rows and checkout
 * checks. Several stop BookingServer at the end to check that a view model leaves its list null
 * when no answer comes.
 */
extern alias Server;
using System.Linq;
using Android.StandIn;
using Android.Widget;
using BelnoVel.Droid.Views;
using BelnoVel.ViewModels;
using Xunit;
using ZalraNor;

namespace BelnoVel.Tests
{
    /// <summary>
    /// The main page and the booking flow from a category to a completed booking.
    /// </summary>
    public class BookingFlowTests : AppTest
    {
        /// <summary>
        /// The user model handed to screens as UModel: only the email is set, encrypted as
        /// MainActivityTests expects the main page to receive it.
        /// </summary>
        private static readonly UserViewModel Ana = new UserViewModel { Email = Encrypted(AnaEmail) };

        /// <summary>
        /// The service model as the main page hands it on for a service and zip code.
        /// </summary>
        private static ServiceViewModel ServiceModel(int CategoryID, int SubTypeID)
        {
            // The calls run in the main page's order: subtypes are loaded for the category, one is
            // chosen, availability is checked for zip code 1000-001, and then the service info is
            // fetched.
            var Model = new ServiceViewModel { ServiceCategoryID = CategoryID };
            Model.GetServiceSubTypes();
            Model.ServiceSubTypeID = SubTypeID;
            Model.ZipCode = "1000-001";
            Model.ValidateServiceAvailability();
            Model.GetServiceInfo();
            return Model;
        }

        /// <summary>
        /// Quotes the service for a time and prices it, as the time screen does.
        /// </summary>
        private static (ServiceViewModel, BookingCheckoutViewModel) Quote(int CategoryID, int SubTypeID)
        {
            var Service = ServiceModel(CategoryID, SubTypeID);
            // A 3-hour booking starting at 09:00. CreateQuote fills QID, which GetServicePrice
            // then uses to price the checkout.
            Service.Duration = 3;
            Service.StartTimeBook = new System.TimeSpan(9, 0, 0);
            Service.CreateQuote(Ana.Email);
            // The checkout model is a JSON round trip of the service model, so every property with
            // a matching name is carried over, as an intent extra would carry it.
            var Checkout = Newtonsoft.Json.JsonConvert.DeserializeObject<BookingCheckoutViewModel>(Newtonsoft.Json.JsonConvert.SerializeObject(Service));
            Checkout.GetServicePrice(Ana.Email, Service.QID);
            return (Service, Checkout);
        }

        private static void ServicesOfCleaning(string ZipCode)
        {
            // The zip code is typed before the service row is clicked, so the choice is made for
            // that zip code.
            LogIn();
            Phone.ClickRow("lvMainPageCategories", 0);
            Phone.EnterText("txtMainPageZipCode", ZipCode);
            Phone.ClickRow("lvMainPageServices", 0);
        }

        [Fact]
        public void BooksAServiceFromTheMainPageAndListsTheNewBooking()
        {
            ServicesOfCleaning("1000-001");
            Assert.Equal("ServiceDetailsActivity", Screen);
            Phone.Pick("ServiceDetailsLayout/1", 3);
            Phone.EnterText("ServiceDetailsLayout/7", "Chave na portaria");
            Phone.Click("FButton");

            Assert.Equal("ServiceDurationActivity", Screen);
            // The duration picker is expected to start at 2 for the details entered.
            Assert.Equal(2, Phone.FindView<NumberPicker>("npServiceDuration").Value);
            Phone.Click("btnServiceDurationNext");
            Assert.Equal("ServiceTimeActivity", Screen);
            Phone.Pick("spServiceTimeStart", 1);
            Phone.Click("btnServiceTimeNext");

            Assert.Equal("ServiceExtrasActivity", Screen);
            // The first checkout row summarises the booking. Clicking the first added extra is
            // expected to change it from 3 to 4 hours.
            string Summary = Rows("checkoutListview")[0];
            Assert.Contains("09:00", Summary);
            Assert.Contains("3 " + Global.Hours, Summary);
            Phone.ClickRow("addedListview", 0);
            Assert.Contains("4 " + Global.Hours, Rows("checkoutListview")[0]);
            Assert.NotEqual(Summary, Rows("checkoutListview")[0]);
            Phone.Click("nextBtn");

            Assert.Equal("CompleteBookingActivity", Screen);
            Phone.Pick("spCompleteBookingAddress", 1);
            Phone.Pick("spCompleteBookingCard", 1);
            Phone.Click("btnCompleteBooking");
            // Completing is expected to return to the main page with only one activity left and
            // four bookings listed.
            Assert.Equal("MainPageActivity", Screen);
            Assert.Single(Phone.Activities);
            Assert.Equal(4, Rows("lvMainPageBookings").Count);
        }

        [Fact]
        public void ServiceDetailsWriteTheAnswersAndRefuseAllPickersAtZero()
        {
            Open<ServiceDetailsActivity>(("SModel", ServiceModel(1, 1)), ("UModel", Ana));
            // Both pickers are set to 0, which is expected to be refused with InputDataErrors
            // while the screen stays.
            Phone.Pick("ServiceDetailsLayout/1", 0);
            Phone.Pick("ServiceDetailsLayout/3", 0);
            Phone.Click("FButton");
            Assert.Equal(Global.InputDataErrors, AlertMessage);
            Assert.Equal("ServiceDetailsActivity", Screen);

            // For category 4, subtype 49, one picker at index 2 is accepted, and the flow goes
            // straight to the time screen with no duration step.
            Open<ServiceDetailsActivity>(("SModel", ServiceModel(4, 49)), ("UModel", Ana));
            Phone.Pick("ServiceDetailsLayout/3", 2);
            Phone.Click("FButton");
            Assert.Equal("ServiceTimeActivity", Screen);
            // The model handed on is read back from the next screen's intent. Its Details must
            // carry the value "3" for the index-2 pick, and Duration must be RecommendedHours, or
            // 1 when that is 0.
            var Sent = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceViewModel>(Phone.CurrentActivity.Intent.GetStringExtra("SModel"));
            Assert.Contains("\"Value\":\"3\"", Sent.Details);
            Assert.Equal(Sent.RecommendedHours == 0 ? 1 : Sent.RecommendedHours, Sent.Duration);
        }

        [Fact]
        public void AZipCodeWithoutTheServiceIsRefused()
        {
            // Zip code 8000-100 is expected to have no service, so an alert shows and the main
            // page stays.
            ServicesOfCleaning("8000-100");
            Assert.Equal(Global.ServiceUnavailable, AlertMessage);
            Assert.Equal("MainPageActivity", Screen);
        }

        [Fact]
        public void AsksToBeNotifiedForAnUnavailableCategory()
        {
            LogIn();
            // Taps btnNotifyMe inside the third category row instead of the row itself.
            Phone.ClickRow("lvMainPageCategories", 2, "btnNotifyMe");
            Assert.Equal("ServiceUnavailableActivity", Screen);
            // Sending before a zip code is entered is expected to alert FillAllFields.
            Phone.Click("btnServiceUnavailableSend");
            Assert.Equal(Global.FillAllFields, AlertMessage);
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);
            Phone.EnterText("txtServiceUnavailableZipCode", "8000-100");
            Phone.Click("btnServiceUnavailableSend");
            Assert.Equal(Global.WeWillNotifyYou, Phone.Toasts.Last().Text);
            Assert.Equal("MainPageActivity", Screen);
        }

        [Fact]
        public void DeletesAnAddressAndAPaymentMethodOfTheAccount()
        {
            LogIn();
            Phone.Click("btnMainPageAccount");
            // Three account rows are expected at first. Deleting row 0 and then row 1 is expected
            // to leave one.
            Assert.Equal(3, Rows("lvMainPageAccount").Count);
            Phone.ClickRow("lvMainPageAccount", 0, "imgManageAccountMenuItemDelete");
            Phone.ClickRow("lvMainPageAccount", 1, "imgManageAccountMenuItemDelete");
            Assert.Single(Rows("lvMainPageAccount"));

            // The service side is checked through the view models: only address 102 remains and no
            // payment method.
            var Addresses = new UserAddressesVM(AnaEmail);
            Addresses.ManageAccountGetUserAddress();
            Assert.Equal("102", Addresses.UserAddresses.Single().UserAddressID);
            var Payments = new PaymentMethodsVM(AnaEmail);
            Payments.ManageAccountGetPaymentMethods();
            Assert.Empty(Payments.PaymentMethods);

            // With the service stopped, PaymentMethods stays null, which is distinct from the
            // empty list returned for an account that has none.
            Server::BelnoVel.Server.BookingServer.Stop();
            var NoAnswer = new PaymentMethodsVM(AnaEmail);
            NoAnswer.ManageAccountGetPaymentMethods();
            Assert.Null(NoAnswer.PaymentMethods);
        }

        [Fact]
        public void ShowsTheReferralCodeCreditsAndReferrals()
        {
            LogIn();
            Phone.Click("btnMainPageReferrals");
            Assert.Equal(Global.ReferralCode + ": ANASILVA10", Text("txtMainPageReferralCode"));
            var LReferrals = Rows("lvMainPageReferrals");
            Assert.Equal(new[] { "joao.costa@exemplo.pt", "maria.santos@exemplo.pt" }, LReferrals);
            // Recycled hands row 0's view to the adapter for position 1, so the row must show
            // position 1's text and not keep row 0's.
            Assert.Equal(LReferrals[1], RowText(Recycled("lvMainPageReferrals", 1, 0)));

            Server::BelnoVel.Server.BookingServer.Stop();
            // With no answer from the service, LReferrals stays null.
            Assert.Null(new ReferralsViewModel(Encrypted(AnaEmail)).GetReferrals().LReferrals);
        }

        [Fact]
        public void RecycledCategoryAndServiceRowsShowTheirOwnItem()
        {
            LogIn();
            var Categories = Rows("lvMainPageCategories");
            Assert.Equal(Categories[2], RowText(Recycled("lvMainPageCategories", 2, 0)));
            Phone.ClickRow("lvMainPageCategories", 1);
            // After the second category is picked, a recycled services row at position 1 is
            // expected to show no text.
            Assert.Equal("", RowText(Recycled("lvMainPageServices", 1, 0)));
        }

        [Fact]
        public void CheckoutRefusesAnInvalidVATNumberAndAWrongPromotionalCode()
        {
            var (Service, Checkout) = Quote(1, 1);
            Open<CompleteBookingActivity>(("SModel", Service), ("UModel", Ana), ("SCModel", Checkout));

            Phone.Pick("spCompleteBookingAddress", 1);
            Phone.Pick("spCompleteBookingCard", 1);
            // Under the mod-11 check in Wire.ValidNif, 123456780 has a weighted sum of 156, and
            // 156 % 11 is 2, so the check digit is 11 - 2 = 9, not the final 0.
            Phone.EnterText("txtCompleteBookingVAT", "123456780");
            Phone.Click("btnCompleteBooking");
            Assert.Equal(Global.InvalidVATNumber, AlertMessage);
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);

            // An unknown code is expected to be refused with an alert. A known one changes the
            // total and leaves the screen open.
            Phone.EnterText("txtCompleteBookingPromoCode", "NOPE");
            Phone.Click("btnCompleteBookingApplyCode");
            Assert.Equal(Global.InvalidPromotionalCode, AlertMessage);
            Phone.PressAlertButton(Android.Content.DialogButtonType.Positive);

            string Total = Text("txtCompleteBookingTotal");
            Phone.EnterText("txtCompleteBookingPromoCode", "BEMVINDO10");
            Phone.Click("btnCompleteBookingApplyCode");
            Assert.NotEqual(Total, Text("txtCompleteBookingTotal"));
            Assert.Equal("CompleteBookingActivity", Screen);
        }

        [Fact]
        public void SingleChoiceExtrasKeepExactlyOneSelected()
        {
            var (Service, Checkout) = Quote(4, 49);
            Open<ServiceExtrasActivity>(("SModel", Service), ("UModel", Ana), ("SCModel", Checkout));
            var Extras = (ServiceExtrasActivity)Phone.CurrentActivity;
            // Before any click, the extra with Value 20 is the only one selected. Two clicks on
            // row 1 must leave 21 as the only selection, so a second click does not clear it.
            Assert.Equal(new long[] { 20 }, Extras.SCheckoutModel.LExtras.Where(e => e.Selected).Select(e => e.Value));
            Phone.ClickRow("addedListview", 1);
            Phone.ClickRow("addedListview", 1);
            Assert.Equal(new long[] { 21 }, Extras.SCheckoutModel.LExtras.Where(e => e.Selected).Select(e => e.Value));
            Phone.Click("nextBtn");
            // SExtras handed to the next screen is a JSON array of the selected extras' values.
            var Sent = Newtonsoft.Json.JsonConvert.DeserializeObject<BookingCheckoutViewModel>(Phone.CurrentActivity.Intent.GetStringExtra("SCModel"));
            Assert.Equal("[21]", Sent.SExtras);
        }
    }
}
