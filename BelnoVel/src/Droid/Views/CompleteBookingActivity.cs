/*
 * Fills the final booking form from two JSON extras, UModel for the user and SCModel for the
 * checkout earlier screens built, puts a leading "new" entry in the address and saved-card
 * spinners, and shows the total. The apply button checks a promotional code and reprices; the
 * complete button checks the form, copies the choices into SCheckoutModel, calls CompleteBooking
 * and on success restarts MainPageActivity on its bookings section. SCheckoutModel is the state
 * both handlers read and change, so a code applied before completing stays in the booking.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Newtonsoft.Json;
using ZalraNor;
using BelnoVel.Classes;
using BelnoVel.Droid.Adapters;
using BelnoVel.ViewModels;

namespace BelnoVel.Droid.Views
{
    /// <summary>
    /// The last booking step: address, phone, VAT number, promotional code and payment, then the
    /// booking itself. The first entry of the address and card lists stands for one typed here.
    /// </summary>
    [Activity(Label = "", Icon = "@drawable/ElriroIcon")]
    public class CompleteBookingActivity : Activity
    {
        UserViewModel UserModel = new UserViewModel();
        BookingCheckoutViewModel SCheckoutModel = new BookingCheckoutViewModel();
        /// <summary>
        /// Kept so that an address spinner position p above 0 maps to LAddresses[p - 1] when the
        /// booking is completed.
        /// </summary>
        List<UserAddressesVM> LAddresses;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CompleteBookingLayout);
            UserModel = JsonConvert.DeserializeObject<UserViewModel>(Intent.GetStringExtra("UModel"));
            SCheckoutModel = JsonConvert.DeserializeObject<BookingCheckoutViewModel>(Intent.GetStringExtra("SCModel"));

            // The address view model gets the decrypted email, as MainPageActivity.BindAccount
            // does, while SCheckoutModel.Email later gets the encrypted one from UserModel.
            var Addresses = new UserAddressesVM(Encription.Instance.StringDecrypt(UserModel.Email));
            Addresses.ManageAccountGetUserAddress();
            LAddresses = Addresses.UserAddresses;
            var SpAddress = FindViewById<Spinner>(Resource.Id.spCompleteBookingAddress);
            // Each row reads "AddressName - StreetAddress"; the NewAddress entry placed first
            // shifts every saved address down one position.
            SpAddress.Adapter = new ServiceLocationAdapter(this, new List<string> { Global.NewAddress }.Concat(LAddresses.Select(a => a.AddressName + " - " + a.StreetAddress)).ToList());
            var AddressName = FindViewById<EditText>(Resource.Id.txtCompleteBookingAddressName);
            AddressName.Hint = Global.AddressName;
            var Street = FindViewById<EditText>(Resource.Id.txtCompleteBookingStreet);
            Street.Hint = Global.StreetAddress;
            var Apt = FindViewById<EditText>(Resource.Id.txtCompleteBookingApt);
            Apt.Hint = Global.AptNumber;
            var Phone = FindViewById<EditText>(Resource.Id.txtCompleteBookingPhone);
            Phone.Hint = Global.PhoneNumber;
            // Phone and VAT start from what the checkout model already holds, so they need not be
            // typed again.
            Phone.Text = SCheckoutModel.Phone;
            var VAT = FindViewById<EditText>(Resource.Id.txtCompleteBookingVAT);
            VAT.Hint = Global.VATNumber;
            VAT.Text = SCheckoutModel.VATNumber;
            var PromoCode = FindViewById<EditText>(Resource.Id.txtCompleteBookingPromoCode);
            PromoCode.Hint = Global.PromotionalCode;

            // The payment types are those a booking's detail shows: 1 card, 2 ATM entity and
            // reference, 3 reference only.
            var SpPaymentType = FindViewById<Spinner>(Resource.Id.spCompleteBookingPaymentType);
            SpPaymentType.Adapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerTextView, new string[] { Global.CreditCard, Global.PaymentATMReference, Global.PaymentPayshop });
            var SpCard = FindViewById<Spinner>(Resource.Id.spCompleteBookingCard);
            // Saved cards show each Payments entry's Description; position 0 is NewCard, so saved
            // card p is Payments[p - 1].
            SpCard.Adapter = new ArrayAdapter<string>(this, Resource.Layout.SpinnerTextView, new List<string> { Global.NewCard }.Concat(SCheckoutModel.Payments.Select(p => p.Description)).ToArray());
            var CardNumber = FindViewById<EditText>(Resource.Id.txtCompleteBookingCardNumber);
            CardNumber.Hint = Global.CardNumber;
            var CardExpiration = FindViewById<EditText>(Resource.Id.txtCompleteBookingCardExpiration);
            CardExpiration.Hint = Global.Expiration;
            var CardCVV = FindViewById<EditText>(Resource.Id.txtCompleteBookingCardCVV);
            CardCVV.Hint = Global.SecurityCode;
            ShowTotal();

            var BtnApplyCode = FindViewById<Button>(Resource.Id.btnCompleteBookingApplyCode);
            BtnApplyCode.Text = Global.Apply;
            BtnApplyCode.Click += (sender, e) =>
            {
                if (string.IsNullOrWhiteSpace(PromoCode.Text))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }
                SCheckoutModel.ValidatePromotionalCode(PromoCode.Text);
                // A code counts as valid only when ValidatePromotionalCode leaves a non-zero
                // DiscountPrice.
                if (SCheckoutModel.DiscountPrice == 0)
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.InvalidPromotionalCode, Global.Ok);
                    return;
                }
                // Priced again from the first duration, as the extras screen does, since the
                // service adds the selected extras to it.
                SCheckoutModel.GetServicePriceUpdate(SCheckoutModel.QID, SCheckoutModel.ServicePriceReference, SCheckoutModel.SSTypeFrequencyID, PromoCode.Text,
                                                     true, SCheckoutModel.DurationReference, SCheckoutModel.LExtras, UserModel.Email);
                // Redrawn after repricing so the label shows the new TotalPrice.
                ShowTotal();
            };

            var BtnComplete = FindViewById<Button>(Resource.Id.btnCompleteBooking);
            BtnComplete.Text = Global.CompleteBooking;
            BtnComplete.Click += (sender, e) =>
            {
                bool NewAddress = SpAddress.SelectedItemPosition == 0;
                // Card fields matter only for payment type card with the NewCard entry chosen; the
                // ATM and reference types ask for none.
                bool NewCard = SpPaymentType.SelectedItemPosition == 0 && SpCard.SelectedItemPosition == 0;
                // Phone is always required and the street only for a new address; the address name
                // and apartment may stay empty.
                if (string.IsNullOrWhiteSpace(Phone.Text) || (NewAddress && string.IsNullOrWhiteSpace(Street.Text))
                    || (NewCard && (string.IsNullOrWhiteSpace(CardNumber.Text) || string.IsNullOrWhiteSpace(CardExpiration.Text) || string.IsNullOrWhiteSpace(CardCVV.Text))))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.FillAllFields, Global.Ok);
                    return;
                }
                // VAT is optional, but when given it must pass the NIF check, e.g. 123456789:
                // 1·9+2·8+3·7+4·6+5·5+6·4+7·3+8·2 = 156, 156 mod 11 = 2, 11 - 2 = 9, which matches
                // the last digit.
                if (!string.IsNullOrWhiteSpace(VAT.Text) && !UtilsMobile.ValidateNIF(VAT.Text))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, Global.InvalidVATNumber, Global.Ok);
                    return;
                }
                if (NewAddress)
                {
                    SCheckoutModel.AddressName = AddressName.Text;
                    SCheckoutModel.StreetAddress = Street.Text;
                    SCheckoutModel.ApartNumber = Apt.Text;
                }
                else
                {
                    // A saved address is sent by its id, parsed from the string UserAddressID; the
                    // typed address fields are not copied in that case.
                    SCheckoutModel.UserAdressID = long.Parse(LAddresses[SpAddress.SelectedItemPosition - 1].UserAddressID);
                }
                SCheckoutModel.Phone = Phone.Text;
                SCheckoutModel.VATNumber = VAT.Text;
                // Spinner positions 0, 1, 2 become PaymentTypeID 1, 2, 3, in the order the payment
                // array lists them.
                SCheckoutModel.PaymentTypeID = SpPaymentType.SelectedItemPosition + 1;
                if (SpPaymentType.SelectedItemPosition == 0 && !NewCard)
                {
                    // A saved card is sent by its Payments Value; for the ATM and reference types
                    // neither card branch runs.
                    SCheckoutModel.SwitchPaymentID = SCheckoutModel.Payments[SpCard.SelectedItemPosition - 1].Value;
                }
                else if (NewCard)
                {
                    SCheckoutModel.CreditCardNumber = CardNumber.Text;
                    SCheckoutModel.ExpiritionDate = CardExpiration.Text;
                    SCheckoutModel.SecurityCode = CardCVV.Text;
                }
                SCheckoutModel.Email = UserModel.Email;
                SCheckoutModel.CompleteBooking();
                // A non-blank ErrorMessage after CompleteBooking signals failure; the alert shows
                // it and the form stays open for another try.
                if (!string.IsNullOrWhiteSpace(SCheckoutModel.ErrorMessage))
                {
                    MobileUtils.ShowAlert(this, Global.Alert, SCheckoutModel.ErrorMessage, Global.Ok);
                    return;
                }
                var intent = new Intent(this, typeof(MainPageActivity));
                // ClearTask with NewTask drops this screen and the booking screens under it, so
                // back does not lead into the finished booking.
                intent.AddFlags(ActivityFlags.ClearTask);
                intent.AddFlags(ActivityFlags.NewTask);
                intent.PutExtra("UModel", JsonConvert.SerializeObject(UserModel));
                // True opens MainPageActivity on its bookings section, where the new booking is
                // listed.
                intent.PutExtra("RedirectBDetail", JsonConvert.SerializeObject(true));
                intent.PutExtra("RedirectMAccount", JsonConvert.SerializeObject(false));
                StartActivity(intent);
            };
        }

        private void ShowTotal()
        {
            // "0.##" keeps up to two decimals and drops trailing zeros, so 12.5 shows as 12.5 and
            // 12.0 as 12, with CurrencyCode following with no space.
            FindViewById<TextView>(Resource.Id.txtCompleteBookingTotal).Text = Global.Amount + ": " + SCheckoutModel.TotalPrice.ToString("0.##") + SCheckoutModel.CurrencyCode;
        }
    }
}
